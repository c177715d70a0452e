/*
 * An abstract base that passes its kind code to ValueBase2. Untyped GetObjectValue and
 * SetObjectValue calls throw InvalidOperationException unless a subclass overrides them.
 */
using System;

internal abstract class ValueBase : ValueBase2
{
    public ValueBase(int kind) : base(kind)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetObjectValue() => throw new InvalidOperationException();

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetObjectValue(object value) => throw new InvalidOperationException();
}
