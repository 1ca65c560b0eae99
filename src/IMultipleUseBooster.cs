/// <summary>
/// Abstract booster with a cancel flag that Initialize clears, Cancel sets and IsCanceled reads.
/// </summary>
public abstract class IMultipleUseBooster : IBooster {
    private bool canceled;

    public override void Initialize() {
        this.canceled = false;
        base.Initialize();
    }

    public void Cancel() {
        this.canceled = true;
    }

    public bool IsCanceled() {
        return this.canceled;
    }
}
