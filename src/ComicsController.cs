using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Story comics shown page by page over the current screen. Each page is a localized picture: the
/// Fields key "Comics_<page>" names its texture for each language.
/// </summary>
public class ComicsController : MonoBehaviour
{
    public Image pageImage;
    public Text pageNumber;

    private int firstPage;
    private int pagesCount;
    private int currentPage;

    /// <summary>
    /// Shows the pages only once: a run starting at the same page is skipped after it was seen.
    /// </summary>
    public static void ShowComicsPage(int start, int count)
    {
        string seenKey = "ComicsSeen_" + start;
        if (PlayerPrefs.GetInt(seenKey, 0) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt(seenKey, 1);
        PlayerPrefs.Save();
        ShowComicsPageNoCheck(start, count);
    }

    public static void ShowComicsPageNoCheck(int start, int count)
    {
        GameObject view = Instantiate(Resources.Load<GameObject>("Comics")) as GameObject;
        view.GetComponent<ComicsController>().Init(start, count);
    }

    private void Init(int start, int count)
    {
        firstPage = start;
        pagesCount = count;
        ShowPage(start);
    }

    private void ShowPage(int page)
    {
        currentPage = page;
        pageImage.sprite = Localizator.instance.TranslateSprite("Comics_" + page);
        pageNumber.text = (page - firstPage + 1) + "/" + pagesCount;
    }

    /// <summary>
    /// The last page closes the comics.
    /// </summary>
    public void OnNextClick()
    {
        if (currentPage + 1 < firstPage + pagesCount)
        {
            ShowPage(currentPage + 1);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void OnSkipClick()
    {
        Destroy(gameObject);
    }
}
