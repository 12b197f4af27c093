/*
 * Bobs the object by 0.1 units every 0.5 seconds with chained LeanTween moves, starting from the
 * position saved in Awake each time it is enabled, and mirrors its x scale on every second
 * downward move.
 */
using UnityEngine;

public class FJVerticaler : MonoBehaviour
{
    public bool isLeft = true;

    Vector3 m_initialPosition;
    int dance;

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

    void Move()
    {
        LeanTween.moveLocalY(gameObject, transform.localPosition.y - 0.1f, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(MoveBack);

        // Counting only in Move gives one flip per two full bob cycles, and the y and z scale are
        // forced to 1.
        dance++;

        if (dance >= 2)
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
            dance = 0;
        }
    }

    void MoveBack()
    {
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + 0.1f, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(Move);
    }


    void Update()
    {
    }
}
