// Stand-in for UFE's CameraScript: the fight camera keeps itself centred between the two fighters.
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    internal Transform player1;
    internal Transform player2;

    public void SetPlayer2()
    {
        ControlsScript p2 = UFE.GetPlayer2ControlsScript();
        player2 = p2 != null ? p2.transform : null;
    }

    void LateUpdate()
    {
        if (player1 == null || player2 == null)
            return;
        Vector3 position = transform.position;
        position.x = (player1.position.x + player2.position.x) / 2f;
        transform.position = position;
    }
}
