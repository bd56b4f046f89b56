// The library's enums, missing from the tree: members as Adjust's switch statements use them, in that order.
namespace VacuumShaders.TextureAdjustments
{
    public enum TEXTUREADJUSTMENTS_COLORSPACE { Gamma, Linear }

    /// <summary>
    /// Member order sets each member's integer value, so inserting or reordering members changes
    /// what any stored value means.
    /// </summary>
    public enum TEXTUREADJUSTMENTS_BLEND_MODE
    {
        Normal, Darken, Multiply, ColorBurn, LinearBurn, Lighten, Screen, ColorDodge, LinearDodge, Overlay,
        HardLight, VividLight, LinearLight, PinLight, HardMix, Difference, Exclusion, Subtract, Divide
    }

    public enum TEXTUREADJUSTMENTS_BLEND_ALPHAMODE { None, SourceAlpha, SourceAlphaInvert, TextureAlpha, TextureAlphaInvert }
}
