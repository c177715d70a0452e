/// <summary>Tetszőleges objektumot hordozó érték (7-es fajta)</summary>
internal sealed class ObjectValue : ValueBase2
{
    private object value;

    public ObjectValue() : base(7)
    {
    }

    public object GetValue() => this.value;

    /// <summary>A hordozott objektum (GetValue)</summary>
    public object dnq() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = value;
}
