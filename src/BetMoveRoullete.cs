using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves FunRoulette's bet object to its target when RouletteAnimations enlarges the table, and
/// back to where it stood at Start when the table is restored, with the same ease and duration as
/// the other table controls.
/// </summary>
public class BetMoveRoullete : MonoBehaviour
{
    public GameObject betObject;
    public GameObject target;
    public float moveDuration = 0.5f;

    private Vector3 originalPosition;
    private bool isOriginalSaved = false;

    void Start()
    {
        if (betObject != null)
        {
            originalPosition = betObject.transform.position;
            isOriginalSaved = true;
        }
    }

    public void MoveBetObject()
    {
        if (betObject != null && target != null)
        {
            // The target's world position at call time, as MoveGameObject in RouletteAnimations.
            betObject.transform.DOMove(target.transform.position, moveDuration).SetEase(Ease.OutQuad);
        }
    }

    public void ReturnBetToOriginal()
    {
        if (betObject != null && isOriginalSaved)
        {
            betObject.transform.DOMove(originalPosition, moveDuration).SetEase(Ease.OutQuad);
        }
    }
}
