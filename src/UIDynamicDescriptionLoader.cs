/// <summary>
/// Adds a value to the localized label: after the base text is set, the text is rebuilt as
/// description, separator and value, on one line or two. Example: "Speed", ":" and "12" give
/// "Speed: 12".
/// </summary>
public class UIDynamicDescriptionLoader : UIDescriptionLoader
{
    public bool valueOnNewLine;
    public string separator = ":";
    public string labelValue = "value";

    public override void Init()
    {
        base.Init();
        SetValue(labelValue);
    }

    public void SetValue(string inputLabelValue)
    {
        labelValue = inputLabelValue;

        string newFormat = "{0}{1} {2}";
        if (valueOnNewLine)
            newFormat = "{0}{1}\n{2}";

        currentText.text = string.Format(newFormat, upperText ? description.ToUpper() : description, separator, labelValue).Trim();
            
    }
}
