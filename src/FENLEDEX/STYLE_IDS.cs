/*
 * The two fighting styles, named in the "STYLE_n" form that the config keys use.
 */
namespace FENLEDEX
{
	public enum STYLE_IDS
	{
		STYLE_1,
		STYLE_2
	}
}
