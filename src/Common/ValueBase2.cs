using System;

/// <summary>
/// Egy tipizált érték közös őse: az érték fajtája (számkód), a jelzői és a dobozolt érték.
/// Fajták: 2 szöveg, 5 tömb, 7 objektum, 9 uint, 10 és 26 decimal, 11 float, 12 metódus,
/// 14 UIntPtr, 15 int, 17 char, 18 ushort, 19 byte, 20 short, 21 double, 22 IntPtr, 23 és 24 long.
/// A leszármazottak kétféle néven írják felül ugyanazt: GetObjectValue/SetObjectValue vagy Value,
/// CopyFrom vagy AssignFrom; kívülről a Value és a CopyFrom/AssignFrom használandó.
/// </summary>
internal abstract class ValueBase2
{
    private readonly int kind;
    private int flags;

    protected ValueBase2(int kind)
    {
        this.kind = kind;
    }

    /// <summary>Az érték fajtája</summary>
    public int GetKind() => this.kind;

    /// <summary>Az érték fajtája (GetKind)</summary>
    public int cph() => this.kind;

    /// <summary>Az érték jelzői</summary>
    public int GetFlags() => this.flags;

    /// <summary>Az érték jelzői (GetFlags)</summary>
    public int odl() => this.flags;

    public void SetFlags(int value) => this.flags = value;

    /// <summary>A jelzők beállítása (SetFlags)</summary>
    public void cph(int value) => this.flags = value;

    /// <summary>Az érték dobozolva</summary>
    public virtual object Value
    {
        get => this.GetObjectValue();
        set => this.SetObjectValue(value);
    }

    private object boxedValue;

    /// <summary>Az érték dobozolva; a tipizált fajták felülírják</summary>
    public virtual object GetObjectValue() => this.boxedValue;

    public virtual void SetObjectValue(object value) => this.boxedValue = value;

    /// <summary>Másolat ugyanazzal a fajtával, jelzőkkel és értékkel</summary>
    public virtual ValueBase2 Clone() => (ValueBase2) this.MemberwiseClone();

    /// <summary>Egy másik érték átvétele (a saját fajtára alakítva) a jelzőivel együtt</summary>
    public virtual ValueBase2 CopyFrom(ValueBase2 source)
    {
        this.cph(source.odl());
        this.Value = source.Value;
        return this;
    }

    /// <summary>Egy másik érték átvétele (CopyFrom)</summary>
    public virtual ValueBase2 AssignFrom(ValueBase2 other) => this.CopyFrom(other);
}
