/*
 * Reads keyboard and mouse input each frame while the game is playing: WASD hold state goes into
 * public flags, and jump, reset, boost, door, horn and pause presses go to GameController or its
 * playerController. Pressing W starts a coroutine that plays "CarAcc" every 1.4 seconds while W
 * stays held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Controller : Singleton<Controller>
{
    public bool isForwardKeyPress, isLeftKeyPress, isBackwardKeyPress, isRightKeyPress;
    IEnumerator carAccCoroutine;
    void Update()
    {
        // Key-up events in a non-playing frame are missed, so a flag can stay true until
        // ResetVariable clears it.
        if (!Singleton<GameController>.Instance.IsPlaying()) return;

        if (Input.GetKeyDown(KeyCode.W))
        {
            isForwardKeyPress = true;
            // Stopping the previous coroutine keeps at most one sound loop running across repeated
            // W presses.
            if(carAccCoroutine != null) StopCoroutine(carAccCoroutine);
            carAccCoroutine = CarAcc();
            StartCoroutine(carAccCoroutine);
        }
        if (Input.GetKeyUp(KeyCode.W)) isForwardKeyPress = false;

        if (Input.GetKeyDown(KeyCode.A)) isLeftKeyPress = true;
        if (Input.GetKeyUp(KeyCode.A)) isLeftKeyPress = false;

        if (Input.GetKeyDown(KeyCode.S))
        {
            isBackwardKeyPress = true;
            // The brake sound plays once on the press, not while S is held.
            if(Singleton<GameController>.Instance.playerController.IsBusDriving())
            {
                Singleton<GameController>.Instance.PlaySoundEffect("CarBreak");
            }
        }
        if (Input.GetKeyUp(KeyCode.S)) isBackwardKeyPress = false;

        if (Input.GetKeyDown(KeyCode.D)) isRightKeyPress = true;
        if (Input.GetKeyUp(KeyCode.D)) isRightKeyPress = false;

        if (Input.GetKeyDown(KeyCode.Space)) Singleton<GameController>.Instance.playerController.JumpPress();
        if (Input.GetKeyDown(KeyCode.R)) Singleton<GameController>.Instance.playerController.ResetTheBus();

        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift) ) Singleton<GameController>.Instance.playerController.BoostPress();

        if (Input.GetMouseButtonDown(0)) Singleton<GameController>.Instance.playerController.DoorPress();
        if (Input.GetMouseButtonDown(1)) Singleton<GameController>.Instance.playerController.HornPress();

        if (Input.GetKeyDown(KeyCode.Escape)) Singleton<GameController>.Instance.Pause();
    }
    IEnumerator CarAcc()
    {
        // E.g. holding W for 3 seconds, with S up and the game playing, plays the sound at 1.4 and
        // 2.8 seconds.
        while (isForwardKeyPress)
        {
            yield return new WaitForSeconds(1.4f);
            // W is checked again after the wait, so no sound plays once it is released.
            if (!isForwardKeyPress) yield break;
            // Holding S ends the loop for good; it restarts only on the next W press.
            if (isBackwardKeyPress) yield break;
            if (!Singleton<GameController>.Instance.IsPlaying()) yield break;
            Singleton<GameController>.Instance.PlaySoundEffect("CarAcc");
        }
    }
    public void ResetVariable()
    {
        isForwardKeyPress = false;
        isLeftKeyPress = false;
        isBackwardKeyPress = false;
        isRightKeyPress = false;
    }
}
