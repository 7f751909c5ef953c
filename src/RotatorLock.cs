/// <summary>
/// Lock subtype that only adds a protected _moveAmount starting at 1.
/// </summary>
public class RotatorLock : Lock {

    protected float _moveAmount = 1;
}
