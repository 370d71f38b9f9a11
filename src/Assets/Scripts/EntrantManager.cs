/*
 * Sets up the local player's entrant once the game is running. WaitGameGo polls the Game singleton
 * once per second, first until it is going and then until every avatar is ready, before running
 * SetUp. SetUp gives the player index to the entrant, supply, hand and EntrantUI, and moves the
 * main camera to the entrant's camera transform. The supply's draw tween goes into a sequence that
 * reaches BattleController only after every entrant avatar face reports OK. The list classes are
 * serializable, named containers for vectors or transforms.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unlight.Models;

[System.Serializable]
public class PositionList
{
    public string Name;
    public List<Vector3> List = new List<Vector3>();

    /// <summary>
    /// Replaces the default empty list with the given list rather than copying its items.
    /// </summary>
    public PositionList(List<Vector3> list)
    {
        List = list;
    }
}

[System.Serializable]
public class RotationList
{
    public string Name;
    public List<Vector3> List = new List<Vector3>();

    public RotationList(List<Vector3> list)
    {
        List = list;
    }
}

[System.Serializable]
public class TransformList
{
    public string Name;
    public List<Transform> List;
}

public class EntrantManager : MonoBehaviour
{
    private int entrantNum = 0;
    [SerializeField] private Transform entrantPosition;
    [SerializeField] private Entrant entrant;
    private Transform cameraTransform;
    public Entrant Entrant { get { return entrant; } }
    public Supply entrantSupply;
    public Hand entrantHand;
    public Trash entrantTrash;
    public int NowIndex;

    void Start()
    {
        Debugger.LogYellow();
        StartCoroutine(WaitGameGo());
    }

    IEnumerator WaitGameGo()
    {
        // The two waits run in order, and Going is not checked again while the loop below waits
        // for the avatars.
        while (!Game.Instance.Going)
        {
            yield return new WaitForSeconds(1.0f);
        }
        while (!Game.Instance.IsAllAvatarOK())
        {
            yield return new WaitForSeconds(1.0f);
        }
        yield return StartCoroutine(SetUp());
    }

    IEnumerator SetUp()
    {
        int playerIndex = Game.Instance.MyIndex;
        entrantNum = Game.Instance.EntrantNum;
        Sequence mySupplySequence = DOTween.Sequence();
        Sequence myHandSequence = DOTween.Sequence();

        Debugger.LogRed(entrantNum);
        entrant.SetUp(playerIndex);
        // The camera pose is read only after entrant.SetUp has received the player index.
        Camera.main.transform.position = GetCameraPosition();
        Camera.main.transform.rotation = GetCameraRotate();

        Supply supply = entrant.GetSupply();
        entrantSupply = supply;
        supply.SetMyIndex(playerIndex);

        mySupplySequence.Join(supply.GetDrawCardSetTween());

        Hand hand = entrant.GetHand();
        entrantHand = hand;
        hand.SetMyIndex(playerIndex, true);

        EntrantUI entrantUI = GameObject.Find("EntrantUI").GetComponent<EntrantUI>();
        entrantUI.SetPlayerIndex(playerIndex);

        bool bOK = false;

        // All entrants are checked on every pass, and yield return 0 waits one frame, so this
        // repeats until all of them are OK.
        while(bOK == false)
        {
            bOK = true;
            for (int a = 0; a < Game.Instance.EntrantNum;a++)
            {
                if(entrantUI.GetEntrantAvatar(a).AvataInfoUI.AvatarFace.OK == false)
                {
                    bOK = false;
                }
            }
            yield return 0;
        }

        // The draw tween is handed over only after every face is ready.
        BattleController.Instance.AddTween(mySupplySequence);
    }


    public Vector3 GetCameraPosition()
    {
        return (this.Entrant.GetCameraTransform().position);
    }

    public Quaternion GetCameraRotate()
    {
        return (this.Entrant.GetCameraTransform().rotation);
    }
}
