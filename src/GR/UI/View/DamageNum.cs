/*
 * Shows a floating damage number that fades and slides in and out, then returns itself to
 * CardPoolManager's pool. bActive marks an instance in use, and a busy instance hands the request
 * to a free one taken from the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DamageNum : MonoBehaviour {

    [SerializeField]
    Text num;
    [SerializeField]
    bool bActive;

    void Update() {
        if (!bActive && Input.GetKeyDown(KeyCode.Space)) {
            bActive = true;
        }
    }

    public Tween Damage(Vector3 pos, int damage) {
        if (bActive) {
            return CardPoolManager.Instance.GetFreeDamage().Damage(pos, damage);
        }

        bActive = true;

        num.text = damage.ToString();

        var sequence = DOTween.Sequence();
        sequence.AppendCallback(() => {
            // Projecting to the screen and back at depth 15 places the number 15 units in front of
            // UIEffectCamera, at the same screen spot as the world point.
            pos = BattleController.Instance.UIEffectCamera.WorldToScreenPoint(pos);
            pos.z = 15;
            pos = BattleController.Instance.UIEffectCamera.ScreenToWorldPoint(pos);
            this.transform.SetParent(transform.parent.parent, false);
            this.transform.position = pos;
        });
        // About 1.01 seconds in total: a wait, a snap to the right, a fade-in while sliding to
        // center, a hold, then a fade-out while sliding left.
        sequence.AppendInterval(0.3f);
        sequence.Append(num.transform.DOLocalMoveX(25f, 0.01f));
        sequence.Append(num.DOFade(1f, 0.1f));
        sequence.Join(num.transform.DOLocalMoveX(0, 0.1f));
        sequence.AppendInterval(0.3f);
        sequence.Append(num.DOFade(0f, 0.3f));
        sequence.Join(num.transform.DOLocalMoveX(-25f, 0.3f));

        sequence.OnComplete(OnComplete);

        return sequence;
    }

    void OnComplete() {
        CardPoolManager.Instance.RestitutionDamage(this);
        bActive = false;
    }
}
