/*
 * Receives named cues from a pack-opening animation as Unity animation events and forwards each to
 * DarkroomController's singleton; the deal cue only plays a sound.
 */
using UnityEngine;

public class LotAnimationEvent : MonoBehaviour {

    void PackOpen() {
        DarkroomController.Instance.PlayPackOpenEffect();
    }

    void PackBgEffectActivate() {
        DarkroomController.Instance.PlayPackBgEffect();
    }

    void PackOpened() {
        DarkroomController.Instance.StartCameraAnimation();
    }

    void CameraAngleDowned() {
        DarkroomController.Instance.StartCardsAnimation();
    }

    void CardAnimationStarted() {
        DarkroomController.Instance.CardAnimationStarted();
    }

    void CardDealed() {
        Sound.PlaySe(Sound.SE.CardSteal1);
    }

    /// <summary>
    /// index is passed on unchanged.
    /// </summary>
    void PlayRareCardEffect(int index) {
        DarkroomController.Instance.PlayRareCardEffect(index);
    }

    void CardsAnimationComplete() {
        DarkroomController.Instance.CardsAnimationComplete();
    }




}
