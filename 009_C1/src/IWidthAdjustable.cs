/// <summary>An element that fits its content to a width given by its panel.</summary>
internal interface IWidthAdjustable
{
    void FitWidth(int width);
}
