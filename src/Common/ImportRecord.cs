/*
 * Holds eight unvalidated string slots, each read and assigned through a same-named pair of
 * methods rather than a property. Every slot is null until set. The directive turns off nullable
 * annotations and warnings in this file, so null is a normal value here.
 */
#nullable disable
public sealed class ImportRecord
{
    private string firstText;
    private string secondText;
    private string thirdText;
    private string fourthText;
    private string fifthText;
    private string sixthText;
    private string seventhText;
    private string eighthText;

    /// <summary>
    /// Callers use FirstText() to read and FirstText(value) to write. The other seven slots follow
    /// the same pattern.
    /// </summary>
    public string FirstText() => this.firstText;

    public void FirstText(string value) => this.firstText = value;

    public string SecondText() => this.secondText;

    public void SecondText(string value) => this.secondText = value;

    public string ThirdText() => this.thirdText;

    public void ThirdText(string value) => this.thirdText = value;

    public string FourthText() => this.fourthText;

    public void FourthText(string value) => this.fourthText = value;

    public string FifthText() => this.fifthText;

    public void FifthText(string value) => this.fifthText = value;

    public string SixthText() => this.sixthText;

    public void SixthText(string value) => this.sixthText = value;

    public string SeventhText() => this.seventhText;

    public void SeventhText(string value) => this.seventhText = value;

    public string EighthText() => this.eighthText;

    public void EighthText(string value) => this.eighthText = value;
}
