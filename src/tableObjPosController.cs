/*
 * Keeps the screen position of one table seat and the positions of that seat's cards, action label
 * and gift marker. Each seat object is named btnSit followed by its index, and the code looks up
 * other seats by that name to read their base x and y. shift moves this object around the table so
 * that the local player's seat, myPos from scenePoker, lands at index 4, and shiftBack returns it
 * to its own seat. Both finish with setRelativePos, which recomputes the attached positions for
 * the seat the object now occupies and asks scenePoker to reset that seat's action. When the
 * "seats" preference is "5", all three methods return at once for seats 1, 3, 5 and 7.
 */
using UnityEngine;

[System.Serializable]
public class tableObjPosController : MonoBehaviour
{
    /// <summary>
    /// Base screen coordinates of this seat, read by other seats when they move onto it.
    /// </summary>
    public int x;
    public int y;
    public int card1x;
    public int card1y;
    public int card2x;
    public int card2y;
    public int actionx;
    public int actiony;
    public int giftx;
    public int gifty;
    /// <summary>
    /// This seat's own index; the loops below treat 0 to 8 as the range of seats.
    /// </summary>
    public int pos;
    /// <summary>
    /// Seat index this object occupies after shift; -1 means it sits at its own seat.
    /// </summary>
    public int tarPos = -1;

    public virtual void Start()
    {
    }

    public virtual void shift()
    {
        if (PlayerPrefs.GetString("seats") == "5")
        {
            if (pos == 1 || pos == 3 || pos == 5 || pos == 7) return;
            // Seat position 4 is the spot for the local player. With myPos 1 and pos 0, tarPos is
            // 4; with myPos 9 and pos 2, tarPos is -2 and wraps to 8.
            tarPos = 4 - (GameObject.Find("UI Root").GetComponent<scenePoker>().myPos - 1) + pos;
            // Wraps modulo 10 in five-seat mode: with myPos 1 and pos 8 the sum 12 becomes 2.
            if (tarPos >= 10) tarPos -= 10;
            if (tarPos < 0) tarPos += 10;
        }
        else
        {
            tarPos = 4 - (GameObject.Find("UI Root").GetComponent<scenePoker>().myPos - 1) + pos;
            // Nine seats wrap modulo 9: with myPos 1 and pos 8 the sum 12 becomes 3.
            if (tarPos >= 9) tarPos -= 9;
            if (tarPos < 0) tarPos += 9;
        }

        // Tweens are issued toward each seat after pos up to tarPos, in index order, ending on
        // tarPos.
        if (pos < tarPos)
        {
            for (int i = pos + 1; i <= tarPos; i++)
                TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().x, GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().y, 0));
        }
        else
        {
            // When tarPos is not above pos the route wraps: from pos 6 to tarPos 2 it targets
            // seats 7, 8, 0, 1, 2, and if tarPos equals pos it goes all the way round.
            for (int i = pos + 1; i <= 8; i++)
                TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().x, GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().y, 0));

            TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit0").GetComponent<tableObjPosController>().x, GameObject.Find("btnSit0").GetComponent<tableObjPosController>().y, 0));
            for (int i = 1; i <= tarPos; i++)
                TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().x, GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().y, 0));
        }

        setRelativePos();
    }

    /// <summary>
    /// Reverses shift, walking from the seat after tarPos round to pos and wrapping past 8 to 0
    /// when needed, then clears tarPos so setRelativePos uses this seat's own coordinates.
    /// </summary>
    public virtual void shiftBack()
    {
        if (PlayerPrefs.GetString("seats") == "5")
        {
            if (pos == 1 || pos == 3 || pos == 5 || pos == 7) return;
        }
        if (tarPos < pos)
        {
            for (int i = tarPos + 1; i <= pos; i++)
                TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().x, GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().y, 0));
        }
        else
        {
            for (int i = tarPos + 1; i <= 8; i++)
                TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().x, GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().y, 0));

            TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit0").GetComponent<tableObjPosController>().x, GameObject.Find("btnSit0").GetComponent<tableObjPosController>().y, 0));
            for (int i = 1; i <= pos; i++)
                TweenPosition.Begin(gameObject, 0.4f, new Vector3(GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().x, GameObject.Find("btnSit" + i).GetComponent<tableObjPosController>().y, 0));
        }

        tarPos = -1;
        setRelativePos();
    }

    public virtual void setRelativePos()
    {
        if (PlayerPrefs.GetString("seats") == "5")
        {
            if (pos == 1 || pos == 3 || pos == 5 || pos == 7) return;
        }
        int seatX;
        int seatY;
        int seatIndex;
        // An unshifted seat uses its own coordinates and index; a shifted one takes both from the
        // seat object named by tarPos, because the offsets depend on where the object now sits.
        if (tarPos == -1)
        {
            seatX = x;
            seatY = y;
            seatIndex = pos;
        }
        else
        {
            seatX = GameObject.Find("btnSit" + tarPos).GetComponent<tableObjPosController>().x;
            seatY = GameObject.Find("btnSit" + tarPos).GetComponent<tableObjPosController>().y;
            seatIndex = tarPos;
        }

        // With seatIndex 4 at (0, -200), card1 is (-68, -120) and the action label (109, -167).
        if (seatIndex == 0)
        {
            // card1
            card1x = seatX - 60;
            card1y = seatY - 81;
            // action
            actionx = seatX - 76;
            actiony = seatY - 117;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 1)
        {
            // card1
            card1x = seatX - 84;
            card1y = seatY - 63;
            // action
            actionx = seatX - 100;
            actiony = seatY - 109;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 2)
        {
            // card1
            card1x = seatX - 108;
            card1y = seatY + 13;
            // action
            actionx = seatX - 177;
            actiony = seatY - 45;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 3)
        {
            // card1
            card1x = seatX - 50;
            card1y = seatY + 80;
            // action
            actionx = seatX - 151;
            actiony = seatY + 57;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 4)
        {
            // card1
            card1x = seatX - 68;
            card1y = seatY + 80;
            // action
            actionx = seatX + 109;
            actiony = seatY + 33;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 5)
        {
            // card1
            card1x = seatX + 34;
            card1y = seatY + 72;
            // action
            actionx = seatX + 68;
            actiony = seatY + 50;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 6)
        {
            // card1
            card1x = seatX + 96;
            card1y = seatY - 1;
            // action
            actionx = seatX + 104;
            actiony = seatY - 40;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 7)
        {
            // card1
            card1x = seatX + 68;
            card1y = seatY - 76;
            // action
            actionx = seatX + 45;
            actiony = seatY - 110;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }
        else if (seatIndex == 8)
        {
            // card1
            card1x = seatX - 32;
            card1y = seatY - 92;
            // action
            actionx = seatX + 23;
            actiony = seatY - 116;
            // gift
            giftx = seatX - 57;
            gifty = seatY - 15;
        }

        // The second card sits 10 units right of the first at the same height; an index outside 0
        // to 8 keeps the previous offsets.
        card2x = card1x + 10;
        card2y = card1y;
        // scenePoker is told which seat index these positions now belong to.
        GameObject.Find("UI Root").GetComponent<scenePoker>().ResetAction(seatIndex);
    }

    public virtual void Main()
    {
    }
}

/// <summary>
/// Plain serializable record of a username, an integer timeTag and a pos; it carries no behaviour.
/// </summary>
[System.Serializable]
public class queueItem
{
    public string username;
    public int timeTag;
    public int pos;
}
