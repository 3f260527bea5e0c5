/// <summary>
/// Resources Path.
/// </summary>
public static class R
{
    public static readonly Res Bounce = "Bounce";
    public static readonly Res LevelConfig = "level";

    public static readonly Res MAT_COLORED = "Shader/ColorMaterial";
    /// <summary>
    /// Each implicit conversion to Material calls Resources.Load again; AdsButton uses it to grey a
    /// disabled button.
    /// </summary>
    public static readonly Res MAT_GRAY = "Shader/GrayMaterial";

    public static readonly Res SHADER_COLORED = "Custom/Colored";
    public static readonly Res SHADER_GRAY = "Custom/Gray";
}
