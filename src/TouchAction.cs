/// <summary>
/// A TouchHandler subscriber: the On* calls ask whether it claims the touch, and the Do* calls
/// then act on the touches it claimed.
/// </summary>
public interface TouchAction
{
    bool OnTouchBegin(InputInfo t);
    bool OnTouchEnd(InputInfo t);
    bool OnTouchMove(InputInfo t);
    bool OnTouchDoubleTap(InputInfo t);

    void DoTouchBegin(InputInfo t);
    void DoTouchEnd(InputInfo t);
    void DoTouchMove(InputInfo t);
    void DoTouchDoubleTap(InputInfo t);
}
