/*
 * Unity component that scrolls and zooms an orthographic camera. Update turns the mouse wheel,
 * zoom hotkeys, scroll hotkeys and edge scrolling into a target zoom step and a scroll target
 * position; LateUpdate then moves the transform to that position and eases orthographicSize toward
 * the step's size. UpdateCamera maps the actual size back to a zoom level and sets static view and
 * sound flags; when the view mode changes, it makes every stack and model jump to its position.
 * All input is ignored while a dialog is visible.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static bool IsScrolling;
    public static bool IsZooming;

    /// <summary>
    /// Zoom step chosen by input, clamped to 2..5; GetZoomTarget turns it into an orthographic
    /// size.
    /// </summary>
    private int _targetZoomLevel = DEFAULT_ZOOM;
    /// <summary>
    /// Level derived from the actual size in UpdateCamera, 1..5; it lags the target while zooming.
    /// </summary>
    public int CurrentZoomLevel = DEFAULT_ZOOM;

    //Default zoom level
    private const int DEFAULT_ZOOM = 3;

    //Speed for mouse wheel zoom
    public float ZoomSpeed = DEFAULT_ZOOM_SPEED;
    /// <summary>
    /// SmoothDamp velocity state, kept between frames.
    /// </summary>
    private float _zoomVelocity = 0;
    public const float DEFAULT_ZOOM_SPEED = 5f;

    //Zoomed in Rendering State
    public static bool IsModelView;
    public static bool IsCounterView;
    public static bool IsStratView;
    public static bool IsSoundMove;
    public static bool IsSoundDistant;

    //Borders for edge scrolling. Should be automatically configured per map.
    public float ScrollBorderX1;
    public float ScrollBorderX2;
    public float ScrollBorderY1;
    public float ScrollBorderY2;

    //Scroll parameters
    public float ScrollSpeed = DEFAULT_SCROLL_SPEED;
    public float ScrollAcceleration = DEFAULT_SCROLL_ACCELERATION;
    public const float DEFAULT_SCROLL_SPEED = 4f;
    public const float DEFAULT_SCROLL_ACCELERATION = 9f;

    /// <summary>
    /// Edge-scroll margin in pixels; each of the four shift fields is an eased speed for one
    /// direction.
    /// </summary>
    private int _scrollEdge = 10;   //Scroll when mouse is this far from the edge 
    private float _scrollShiftLeft;
    private float _scrollShiftRight;
    private float _scrollShiftUp;
    private float _scrollShiftDown;
    /// <summary>
    /// Position the camera moves to in LateUpdate; Start seeds it from the transform so the first
    /// frame does not jump.
    /// </summary>
    private Vector3 _scrollTarget;

    void Start()
    {
        _scrollTarget = transform.position;
    }

    void Update()
    {
        if (GameGlobal.IsDialogVisible())
            return;

        //Mouse wheel zoom
        if (!GameGlobal.GameManager._panelNotification.ShowLog || !GameGlobal.GameManager._panelNotification.InsidePanel(Input.mousePosition)) //Do not zoom if mouse is over log. This allows the log to scroll properly.
        {
            // Wheel up zooms in, i.e. a smaller step and size.
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll > 0)
            {
                ChangeZoom(-1);
            }
            else if (scroll < 0)
            {
                ChangeZoom(1);
            }
        }

        //Hotkey zoom
        if (Util.CheckHotkeyDown(GameGlobal.Hotkey_ZoomIn))
        {
            ChangeZoom(-1);
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_ZoomOut))
        {
            ChangeZoom(1);
        }

        //Keyboard Scroll
        //--------------
        if (Util.CheckHotkey(GameGlobal.Hotkey_ScrollLeft) || (GameGlobal.EdgeScroll && Input.mousePosition.x < _scrollEdge))
        {
            // Each direction eases toward ScrollSpeed while held and back toward 0 otherwise; at
            // 60 fps the factor is 9/60 = 0.15 of the gap per frame.
            _scrollShiftLeft = Mathf.Lerp(_scrollShiftLeft, ScrollSpeed, Time.deltaTime * ScrollAcceleration);
        }
        else
        {
            _scrollShiftLeft = Mathf.Lerp(_scrollShiftLeft, 0, Time.deltaTime * ScrollAcceleration);
        }

        if (Util.CheckHotkey(GameGlobal.Hotkey_ScrollRight) || (GameGlobal.EdgeScroll && Input.mousePosition.x > Screen.width - _scrollEdge))
        {
            _scrollShiftRight = Mathf.Lerp(_scrollShiftRight, ScrollSpeed, Time.deltaTime * ScrollAcceleration);
        }
        else
        {
            _scrollShiftRight = Mathf.Lerp(_scrollShiftRight, 0, Time.deltaTime * ScrollAcceleration);
        }

        if (Util.CheckHotkey(GameGlobal.Hotkey_ScrollUp) || (GameGlobal.EdgeScroll && Input.mousePosition.y > Screen.height - _scrollEdge))
        {
            _scrollShiftUp = Mathf.Lerp(_scrollShiftUp, ScrollSpeed, Time.deltaTime * ScrollAcceleration);
        }
        else
        {
            _scrollShiftUp = Mathf.Lerp(_scrollShiftUp, 0, Time.deltaTime * ScrollAcceleration);
        }

        if (Util.CheckHotkey(GameGlobal.Hotkey_ScrollDown) || (GameGlobal.EdgeScroll && Input.mousePosition.y < _scrollEdge))
        {
            _scrollShiftDown = Mathf.Lerp(_scrollShiftDown, ScrollSpeed, Time.deltaTime * ScrollAcceleration);
        }
        else
        {
            _scrollShiftDown = Mathf.Lerp(_scrollShiftDown, 0, Time.deltaTime * ScrollAcceleration);
        }


        // Lerp never quite reaches 0, so tiny values are snapped to let IsScrolling turn false.
        if (Mathf.Abs(_scrollShiftRight) <= 0.001f)
        {
            _scrollShiftRight = 0;
        }
        if (Mathf.Abs(_scrollShiftLeft) <= 0.001f)
        {
            _scrollShiftLeft = 0;
        }
        if (Mathf.Abs(_scrollShiftUp) <= 0.001f)
        {
            _scrollShiftUp = 0;
        }
        if (Mathf.Abs(_scrollShiftDown) <= 0.001f)
        {
            _scrollShiftDown = 0;
        }

        // Opposite directions cancel, so holding left and right together does not move.
        if (_scrollShiftRight - _scrollShiftLeft != 0 || _scrollShiftUp - _scrollShiftDown != 0)
        {
            ChangeScroll(_scrollShiftRight - _scrollShiftLeft, _scrollShiftUp - _scrollShiftDown);
            IsScrolling = true;
        }
        else
        {
            IsScrolling = false;
        }

        //Disable hex grid on far zoom
        if (GameGlobal.ShowNewMap && GameGlobal.MapNew_HexGrid != null)
        {
            // The hex grid is shown only at zoom levels below 4 and when its visibility setting is
            // above 0.
            GameGlobal.MapNew_HexGrid.SetActive(CurrentZoomLevel < 4 && GameGlobal.HexGridVisibility > 0);
            GameGlobal.FrameMap.gameObject.SetActive(false);
        }
        else if (!GameGlobal.ShowNewMap && GameGlobal.FrameMap != null)
        {
            GameGlobal.MapNew_HexGrid.SetActive(false);
            GameGlobal.FrameMap.gameObject.SetActive(CurrentZoomLevel < 4 && GameGlobal.HexGridVisibility > 0);
        }
    }

    private void ChangeScroll(float xJump, float yJump)
    {
        // Movement is scaled by orthographic size so scrolling covers more map when zoomed out:
        // speed 4 at size 8 moves 32 units per second.
        _scrollTarget.x += Time.deltaTime * xJump * GameGlobal.Camera.orthographicSize;
        _scrollTarget.y += Time.deltaTime * yJump * GameGlobal.Camera.orthographicSize;

        _scrollTarget.x = Mathf.Clamp(_scrollTarget.x, ScrollBorderX1, ScrollBorderX2);
        _scrollTarget.y = Mathf.Clamp(_scrollTarget.y, ScrollBorderY1, ScrollBorderY2);
    }

    public void JumpToPosition(float xPosition, float yPosition)
    {
        _scrollTarget.x = xPosition;
        _scrollTarget.y = yPosition;

        _scrollTarget.x = Mathf.Clamp(_scrollTarget.x, ScrollBorderX1, ScrollBorderX2);
        _scrollTarget.y = Mathf.Clamp(_scrollTarget.y, ScrollBorderY1, ScrollBorderY2);
    }

    public void ResetZoom()
    {
        _targetZoomLevel = DEFAULT_ZOOM;

        UpdateCamera(GetZoomTarget());
        IsZooming = false;
    }

    private void ChangeZoom(int zoomDelta)
    {
        _targetZoomLevel += zoomDelta;

        // The step never goes past 2..5 however many inputs arrive.
        _targetZoomLevel = Mathf.Clamp(_targetZoomLevel, 2, 5);
    }

    private float GetZoomTarget()
    {
        // Steps 2, 3, 4 and 5 map to sizes 2, 4, 8 and 20.
        if (_targetZoomLevel == 2)
            return 2;
        else if (_targetZoomLevel == 3)
            return 4;
        else if (_targetZoomLevel == 4)
            return 8;
        else
            return 20;
    }

    void LateUpdate()
    {
        // Scroll and zoom are applied after all Update calls, so input from the same frame is
        // already in.
        ExecuteScroll();
        ExecuteZoom();
    }

    private void ExecuteScroll()
    {
        transform.position = _scrollTarget;
    }

    private void ExecuteZoom()
    {
        float current = GameGlobal.Camera.orthographicSize;
        float target = GetZoomTarget();

        // Within 0.001 of the target the size is set exactly, so the smoothing can stop.
        if (current != target && Mathf.Abs(current - target) <= 0.001f)
            UpdateCamera(target);

        if (current != target)
        {
            // Smoothing takes about 1/ZoomSpeed seconds, 0.2 with the default.
            UpdateCamera(Mathf.SmoothDampAngle(GameGlobal.Camera.orthographicSize, target, ref _zoomVelocity, 1.0f / ZoomSpeed));

            IsZooming = true;
        }
        else
        {
            IsZooming = false;
        }
    }

    public void CenterCamera()
    {
        JumpToPosition((ScrollBorderX1 + ScrollBorderX2) / 2, (ScrollBorderY1 + ScrollBorderY2) / 2);
    }

    //Manually updates camera state
    public void UpdateCamera(float value = 0)
    {
        // A value of 0 leaves the size as it is and only recomputes the level and flags.
        if (value != 0)
        {
            GameGlobal.Camera.orthographicSize = value;
        }

        // Level bands: ≤1.5 → 1, ≤3 → 2, ≤6 → 3, ≤14 → 4, else 5; the sizes 2, 4, 8 and 20 land on
        // levels 2, 3, 4 and 5.
        if (GameGlobal.Camera.orthographicSize <= 1.5f)
        {
            CurrentZoomLevel = 1;
        }
        else if (GameGlobal.Camera.orthographicSize <= 3)
        {
            CurrentZoomLevel = 2;
        }
        else if (GameGlobal.Camera.orthographicSize <= 6)
        {
            CurrentZoomLevel = 3;
        }
        else if (GameGlobal.Camera.orthographicSize <= 14)
        {
            CurrentZoomLevel = 4;
        }
        else
        {
            CurrentZoomLevel = 5;
        }

        bool modelView = IsModelView;
        bool stratView = IsStratView;
        bool counterView = IsCounterView;

        // Levels 4 and up are strategic view; below that, the counter setting picks counters or
        // models.
        IsStratView = CurrentZoomLevel >= 4;
        IsModelView = !IsStratView && GameGlobal.ShowUnitCounters == false;
        IsCounterView = !IsStratView && GameGlobal.ShowUnitCounters == true;

        // At level 3 both sound flags are true.
        IsSoundMove = CurrentZoomLevel <= 3;
        IsSoundDistant = CurrentZoomLevel >= 3;

        // Positions are snapped only when a view flag actually changed, so stacks and models do
        // not slide between representations.
        if (IsStratView != stratView || IsModelView != modelView || IsCounterView != counterView)
        {
            for (int i = 0; i < ScenarioData.Stacks.Count; i++)
            {
                Stack stack = ScenarioData.Stacks[i];

                stack.JumpPosition = true;

                for (int j = 0; j < stack.Units.Count; j++)
                {
                    Unit unit = stack.Units[j];

                    for (int k = 0; k < unit.ModelList.Count; k++)
                    {
                        UnitModel model = unit.ModelList[k];

                        model.JumpPosition = true;
                    }
                }
            }
        }
    }
}
