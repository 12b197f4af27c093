/*
 * Slides the object sideways by 0.5 units every 0.5 seconds with chained LeanTween moves,
 * restarting from the position saved in Awake whenever it is enabled; isLeft picks the first
 * direction.
 */
using UnityEngine;

public class FJHorizontaler : MonoBehaviour
{
    public bool isLeft = true;

    Vector3 m_initialPosition;

    void Awake()
    {
        m_initialPosition = transform.localPosition;
    }

    void OnEnable()
    {
        transform.localPosition = m_initialPosition;

        LeanTween.cancel(gameObject);

        if (isLeft)
        {
            Move();
        }
        else
        {
            MoveBack();
        }
    }

    /// <summary>
    /// Each tween starts the other when it completes, so the loop lasts until the tweens are
    /// cancelled.
    /// </summary>
    void Move()
    {
        LeanTween.moveLocalX(gameObject, transform.localPosition.x - 0.5f, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(MoveBack);
    }

    void MoveBack()
    {
        LeanTween.moveLocalX(gameObject, transform.localPosition.x + 0.5f, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(Move);
    }


    void Update()
    {
    }
}
