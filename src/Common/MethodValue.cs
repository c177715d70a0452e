/*
 * A value of kind 12 that wraps a reflection MethodBase. It can give that method's native function
 * pointer. It copies only from another kind-12 value and rejects every other kind.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

internal sealed class MethodValue : ValueBase2
{
    private MethodBase method;

    public MethodValue() : base(12)
    {
    }

    public MethodBase Method() => this.method;

    public void Method(MethodBase value) => this.method = value;

    /// <summary>
    /// Reads the pointer through the method's runtime handle, so Method must have been set first.
    /// </summary>
    public IntPtr GetFunctionPointer() => this.Method().MethodHandle.GetFunctionPointer();

    [SpecialName]
    public override object GetObjectValue() => (object) this.Method();

    [SpecialName]
    public override void SetObjectValue(object value) => this.Method((MethodBase) value);

    public override ValueBase2 CopyFrom(ValueBase2 source)
    {
        // This runs before the kind check, so it has already been applied when a wrong kind
        // throws.
        this.cph(source.odl());
        if (source.cph() == 12)
            this.Method(((MethodValue) source).Method());
        else
            throw new ArgumentOutOfRangeException();
        return (ValueBase2) this;
    }

    public override ValueBase2 Clone()
    {
        MethodValue copy = new MethodValue();
        // The clone shares the same MethodBase reference rather than a copy of it.
        copy.Method(this.method);
        copy.cph(this.odl());
        return (ValueBase2) copy;
    }
}
