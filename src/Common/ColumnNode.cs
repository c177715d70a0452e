/*
 * Holds a flag byte, an expression, an alias, argument and order-item arrays, and a condition.
 * Each is set and read through plain accessors that check nothing. As a ByteSource, its ReadByte
 * override always returns zero.
 */
using System.Runtime.CompilerServices;

internal sealed class ColumnNode : ByteSource
{
    private byte _flags;
    private ColumnRef _expression;
    private string _alias;
    private ColumnRef[] _arguments;
    private ColumnRef[] _orderItems;
    private ColumnRef _condition;

    public byte GetFlags()
    {
        return _flags;
    }

    public void SetFlags(byte flags)
    {
        _flags = flags;
    }

    /// <summary>
    /// Tests bit 0 of the flags, while IsAscending tests bit 1. Flags 3 makes both true, and flags
    /// 2 makes only IsAscending true.
    /// </summary>
    public bool IsPrimaryKey()
    {
        return (GetFlags() & 1) != 0;
    }


    public bool IsAscending()
    {
        return (GetFlags() & 2) != 0;
    }


    public ColumnRef GetExpression()
    {
        return _expression;
    }


    public void SetExpression(ColumnRef expression)
    {
        _expression = expression;
    }


    public string GetAlias()
    {
        return _alias;
    }


    public void SetAlias(string alias)
    {
        _alias = alias;
    }


    /// <summary>
    /// Returns the stored array itself, so changes a caller makes to it show up in this node.
    /// </summary>
    public ColumnRef[] GetArguments()
    {
        return _arguments;
    }


    public void SetArguments(ColumnRef[] arguments)
    {
        _arguments = arguments;
    }


    public ColumnRef[] GetOrderItems()
    {
        return _orderItems;
    }


    public void SetOrderItems(ColumnRef[] orderItems)
    {
        _orderItems = orderItems;
    }


    public ColumnRef GetCondition()
    {
        return _condition;
    }


    public void SetCondition(ColumnRef condition)
    {
        _condition = condition;
    }


    [SpecialName]
    public override byte ReadByte()
    {
        return 0;
    }
}
