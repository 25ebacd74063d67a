/*
 * Draws a side-coloured arrow along UI line points, with an "Arrowhead" child placed at the last
 * point and turned along the final non-zero segment. SetArrow colours, places and shows the arrow,
 * or hides the object when all points coincide. Update aims the arrowhead once, as soon as the
 * line renderer reports more than one drawing point; ArrowRotated stops it from aiming again. Both
 * paths cache the components lazily through Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class BattleMapsArrow : MonoBehaviour
{
    private bool _isInitialized = false;
    public bool ArrowRotated = false;

    private UILineRenderer _lineRenderer;
    private Transform _arrowhead;

    /// <summary>
    /// Allied colour, used whenever isAxis is false; _colorAX is used for Axis.
    /// </summary>
    private Color32 _colorAL = new Color32(193, 39, 45, 255);
    private Color32 _colorAX = new Color32(32, 109, 160, 255);

    private void Initialize()
    {
        _lineRenderer = GetComponent<UILineRenderer>();
        _arrowhead = transform.Find("Arrowhead");

        _isInitialized = true;
    }

    void Update()
    {
        if (!_isInitialized)
        {
            Initialize();
        }

        //Fix arrowhead angle when first set to visible
        if (!ArrowRotated && _lineRenderer.DrawingPoints != null &&
            _lineRenderer.DrawingPoints.Length > 1)
        {
            RotateArrow(_lineRenderer.DrawingPoints);
            // ArrowRotated is public, so other code can set it back to false to make Update aim
            // the arrowhead again.
            ArrowRotated = true;
        }
    }

    public void SetArrow(bool isAxis, Vector2[] points)
    {
        if (!_isInitialized)
        {
            Initialize();
        }

        //Hide non-move arrows
        bool pointsAllEqual = true;
        // An empty array leaves pointsAllEqual true, so the arrow is hidden; a single point is
        // hidden the same way.
        foreach (Vector2 v in points)
        {
            if (!v.Equals(points[0]))
            {
                pointsAllEqual = false;
                break;
            }
        }

        if (!pointsAllEqual)
        {
            _lineRenderer.color = isAxis ? _colorAX : _colorAL;

            _lineRenderer.Points = points;
            if (points.Length > 0)
            {
                _arrowhead.localPosition = points[points.Length - 1];
                RotateArrow(points);
            }

            _arrowhead.GetComponent<Image>().color = isAxis ? _colorAX : _colorAL;

            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void RotateArrow(Vector2[] points)
    {
        if (points == null || points.Length == 0)
        {
            return;
        }

        //Arrowhead direction
        float arrowAngle = 0;
        Vector2 lastPoint = points[points.Length - 1];

        // The walk goes back from the second-to-last point to skip repeated end points; for points
        // (0,0),(0,5),(0,5) the direction is (0,5)-(0,0). If no point differs, the angle stays 0.
        for (int i = points.Length - 2; i >= 0; i--)
        {
            Vector2 newPoint = points[i];

            if (!newPoint.Equals(lastPoint))
            {
                // Negating SignedAngle(dir, up, forward) gives the signed angle from transform.up
                // to the segment direction about transform.forward.
                arrowAngle = -Vector3.SignedAngle(lastPoint - newPoint, 
                    transform.up, transform.forward);
                break;
            }
        }
        _arrowhead.localRotation = Quaternion.Euler(0, 0, arrowAngle);
    }
}
