/// <summary>
/// Binds one object to an Action&lt;object&gt;, so that Delegate later invokes it with that object.
/// </summary>
public class RefinedAction
{
    private object data;
    private System.Action<object> del;

    public RefinedAction(object data, System.Action<object> del)
    {
        this.data = data;
        this.del = del;
    }

    public void Delegate()
    {
        del(this.data);
    }
}
