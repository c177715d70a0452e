using System.Collections.Generic;

public sealed class ViewItem
{
    private string name;
    private string label;
    private int order;
    private int width;
    private bool visible;
    private bool readOnly;
    private string hint;
    private string description;
    private string caption;
    private string format;
    private string unit;
    public ActionHandler Host;
    public System.Windows.Controls.TextBlock TitleBlock;
    public System.Windows.Controls.TextBox ValueBox;
    public System.Windows.Controls.TextBox HintBox;
    /// <summary>A beviteli doboz (ValueBox)</summary>
    public System.Windows.Controls.TextBox Editor { get { return ValueBox; } }
    public System.Windows.Controls.TextBox Box { get { return ValueBox; } }
    public System.Windows.Controls.TextBox sr { get { return ValueBox; } }
    public ActionHandler Validator { get { return Host; } set { Host = value; } }

    private string startValue = string.Empty;

    /// <summary>A mező kezdőértéke (az ablak indításakor)</summary>
    public string sz()
    {
        return startValue;
    }

    public void sz(string value)
    {
        startValue = value ?? string.Empty;
    }
    public List<KeyBinding> Choices;
    public System.Windows.Media.Brush Fill;
    public System.Windows.Media.SolidColorBrush HighlightBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public int GetOrder()
    {
        return order;
    }

    public void SetOrder(int value)
    {
        order = value;
    }

    public int GetWidth()
    {
        return width;
    }

    public void SetWidth(int value)
    {
        width = value;
    }

    public bool IsVisible()
    {
        return visible;
    }

    public void SetVisible(bool value)
    {
        visible = value;
    }

    public bool IsReadOnly()
    {
        return readOnly;
    }

    public void SetReadOnly(bool value)
    {
        readOnly = value;
    }

    public string GetHint()
    {
        return hint;
    }

    public void SetHint(string value)
    {
        hint = value;
    }

    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            description = value;
        }
    }

    public string GetCaption()
    {
        return caption;
    }

    public void SetCaption(string value)
    {
        caption = value;
    }

    public string GetFormat()
    {
        return format;
    }

    public void SetFormat(string value)
    {
        format = value;
    }

    public string GetUnit()
    {
        return unit;
    }

    public void SetUnit(string value)
    {
        unit = value;
    }
}
