using UnityEngine;
using VacuumShaders.TextureAdjustments;
using Xunit;
using M = VacuumShaders.TextureAdjustments.TEXTUREADJUSTMENTS_BLEND_MODE;

// The texture-adjustment library's colour adjustments; expected values worked out by hand from the formulas in Texture_Adjustments.cs.
[Collection("Engine")]   // its warning test borrows the console the engine logs to
public class TextureAdjustmentsTests
{
    /// <summary>
    /// Each channel is compared within 1e-5 as a double, which absorbs float rounding in the
    /// expected literals (0.1f widened to double is 0.100000001…).
    /// </summary>
    static void Near(Color c, double r, double g, double b, double a)
    {
        Assert.Equal(r, c.r, 1e-5); Assert.Equal(g, c.g, 1e-5); Assert.Equal(b, c.b, 1e-5); Assert.Equal(a, c.a, 1e-5);
    }

    [Fact]
    public void BrightnessContrast()
    {
        // src*1.5 = (.3,.6,.9); -0.5 = (-.2,.1,.4); *2 = (-.4,.2,.8); +0.5 = (.1,.7,1.3) -> clamped; alpha kept
        Near(Adjust.BrightnessContrast(new Color(0.2f, 0.4f, 0.6f, 0.8f), 50, 100), 0.1f, 0.7f, 1f, 0.8f);
    }

    [Fact]
    public void HueSaturationLightness()
    {
        // hue 0, saturation -100: sat 0, so every channel is the luma .299*1 = .299; lightness +50: (1-.299)*.5+.299; -50: .299*.5
        Near(Adjust.HueSaturationLightness(Color.red, 0, -100, 50), 0.6495f, 0.6495f, 0.6495f, 1f);
        Near(Adjust.HueSaturationLightness(Color.red, 0, -100, -50), 0.1495f, 0.1495f, 0.1495f, 1f);
    }

    [Fact]
    public void Hue()
    {
        // 180 degrees: cos = -1, sin = 0; red -> r .299-.701, g .299+.299, b .299+.300
        Near(Adjust.Hue(Color.red, 180), -0.402f, 0.598f, 0.599f, 1f);
    }

    [Fact]
    public void Saturation()
    {
        // +50: sat 50/50+1 = 2 -> r .299+.701*2, g .299-.299*2, b .299-.300*2; -50: sat -50/100+1 = .5
        Near(Adjust.Saturation(new Color(1, 0, 0, 0.5f), 50), 1.701f, -0.299f, -0.301f, 0.5f);
        // Blue ends below green because its weight is .300 rather than .299: .299-.300*.5 = .149
        // against .299-.299*.5 = .1495.
        Near(Adjust.Saturation(new Color(1, 0, 0, 0.5f), -50), 0.6495f, 0.1495f, 0.149f, 0.5f);
    }

    [Fact]
    public void Levels()
    {
        // in 51..204 = .2...8, gamma 2, out .2...8: r (.5-.2)/.6 = .5, sqrt = .707107, .2+.6*.707107;
        // g .1 is below .2 -> 0 -> .2; b (1-.2)/.6 > 1 -> 1 -> .8
        Near(Adjust.Levels(new Color(0.5f, 0.1f, 1f, 0.7f), 51, 204, 2, 51, 204), 0.624264f, 0.2f, 0.8f, 0.7f);
        // per channel: r 0..255, gamma 1, out 0...5 -> .25; g in .25..1 -> (.5-.25)/.75 = 1/3; b gamma .5 -> .5^2 = .25
        Near(Adjust.Levels(new Color(0.5f, 0.5f, 0.5f, 1f), 0, 63.75f, 0, 255, 255, 255, 1, 1, 0.5f, 0, 0, 0, 127.5f, 255, 255),
            0.25f, 1f / 3f, 0.25f, 1f);
    }

    [Fact]
    public void ColorSpace()
    {
        // sRGB curve: to linear ((.5+.055)/1.055)^2.4 = .214041, .04/12.92 = .003096; to gamma 1.055*.5^(1/2.4)-.055 = .735357, .002*12.92
        Near(Adjust.ColorSpace(new Color(0.5f, 0.04f, 1f, 0.3f), TEXTUREADJUSTMENTS_COLORSPACE.Linear), 0.214041f, 0.003096f, 1f, 0.3f);
        Near(Adjust.ColorSpace(new Color(0.5f, 0.002f, 1f, 0.3f), TEXTUREADJUSTMENTS_COLORSPACE.Gamma), 0.735357f, 0.02584f, 1f, 0.3f);
    }

    [Fact]
    public void ColorOverlay()
    {
        // s = (.2,.6,.8, a .5), o = (.4,.5,.9); each blend clamped to 0..1, alpha of s kept; "o>.5" picks per channel
        Color s = new Color(0.2f, 0.6f, 0.8f, 0.5f), o = new Color(0.4f, 0.5f, 0.9f, 1f);
        var cases = new (M mode, Color o, float r, float g, float b)[]
        {
            (M.Normal, o, 0.4f, 0.5f, 0.9f),
            (M.Darken, o, 0.2f, 0.5f, 0.8f),                   // min
            (M.Multiply, o, 0.08f, 0.3f, 0.72f),               // s*o
            (M.ColorBurn, o, 0f, 0.2f, 0.777778f),             // 1-(1-s)/o: 1-2, 1-.8, 1-.2/.9
            (M.LinearBurn, o, 0f, 0.1f, 0.7f),                 // s+o-1
            (M.Lighten, o, 0.4f, 0.6f, 0.9f),                  // max
            (M.Screen, o, 0.52f, 0.8f, 0.98f),                 // 1-(1-o)(1-s): 1-.48, 1-.2, 1-.02
            (M.ColorDodge, o, 0.333333f, 1f, 1f),              // s/(1-o): .2/.6, 1.2, 8
            (M.LinearDodge, o, 0.6f, 1f, 1f),                  // s+o
            (M.Overlay, o, 0.16f, 0.6f, 0.96f),                // s>.5 ? 1-(1-2(s-.5))(1-o) : 2so: 2*.2*.4, 1-.8*.5, 1-.4*.1
            (M.HardLight, o, 0.16f, 0.6f, 0.96f),              // o>.5 ? 1-(1-2(o-.5))(1-s) : 2os: 2*.4*.2, 2*.5*.6, 1-.2*.2
            (M.VividLight, o, 0f, 0.6f, 1f),                   // o>.5 ? s/(2(1-o)) : 1-(1-s)/(2o): 1-.8/.8, 1-.4/1, .8/.2
            (M.LinearLight, o, 0f, 0.6f, 1f),                  // s+2o-1: 0, .6, 1.6
            (M.PinLight, new Color(0.05f, 0.9f, 0.3f), 0.1f, 0.8f, 0.6f), // o>.5 ? max(s,2(o-.5)) : min(s,2o): min(.2,.1), max(.6,.8), min(.8,.6)
            (M.HardMix, o, 0f, 1f, 1f),                        // round((s+o)/2): .3, .55, .85
            (M.Difference, o, 0.2f, 0.1f, 0.1f),               // |o-s|
            (M.Exclusion, o, 0.44f, 0.5f, 0.26f),              // .5-2(o-.5)(s-.5): .5-.06, .5-0, .5-.24
            (M.Subtract, o, 0f, 0.1f, 0f),                     // s-o
            (M.Divide, o, 0.5f, 1f, 0.888889f),                // s/o: .5, 1.2, .8/.9
        };
        // The count pins the table's size, so a dropped or duplicated row fails here rather than
        // being skipped by the loop.
        Assert.Equal(19, cases.Length);
        // Intensity 1 gives the full blend; the expected alpha is always s's .5, whatever the
        // overlay's alpha.
        foreach (var c in cases) Near(Adjust.ColorOverlay(s, c.o, c.mode, 1), c.r, c.g, c.b, 0.5f);
        // intensity .5: halfway from s to the Normal blend o
        Near(Adjust.ColorOverlay(s, o, M.Normal, 0.5f), 0.3f, 0.55f, 0.85f, 0.5f);
    }

    [Fact]
    public void Invert()
    {
        // Each colour channel becomes 1 minus itself; alpha is kept.
        Near(Adjust.Invert(new Color(0.2f, 0.6f, 0.8f, 0.5f)), 0.8f, 0.4f, 0.2f, 0.5f);
    }

    [Fact]
    public void Alpha()
    {
        // .64^.5 = .8, *2 = 1.6 -> 1, -.5 = .5;  inverted .75 -> .25, ^2 = .0625, *4 = .25, +.1 = .35
        Near(Adjust.Alpha(new Color(0.1f, 0.2f, 0.3f, 0.64f), false, 0.5f, 2, -0.5f), 0.1f, 0.2f, 0.3f, 0.5f);
        Near(Adjust.Alpha(new Color(0.1f, 0.2f, 0.3f, 0.75f), true, 2, 4, 0.1f), 0.1f, 0.2f, 0.3f, 0.35f);
    }

    [Fact]
    public void TexturesComeBackUnchangedWithoutRenderTextures()
    {
        // no renderer: SystemInfo.supportsRenderTextures is false, so each texture call warns and gives the source back
        Texture2D src = new Texture2D(2, 1), dst = null;
        src.SetPixels(new[] { Color.red, Color.blue });
        // The engine writes its warnings to the console, so both streams are captured here and
        // read back after the calls.
        var log = new System.IO.StringWriter();
        System.IO.TextWriter stdout = System.Console.Out, stderr = System.Console.Error;
        System.Console.SetOut(log); System.Console.SetError(log);
        // The streams are restored in finally, so a failing assert does not leave the console
        // redirected for later tests in the collection.
        try
        {
            Assert.Same(src, Adjust.Invert(src));
            Assert.Same(src, Adjust.ColorOverlay(src, Color.gray, M.Screen, 1));
            Assert.Same(src, Adjust.Levels(src, 0, 255, 1, 0, 255));
            // With no render textures, the ref target is never assigned and stays null.
            Adjust.CopyAndScale(ref src, ref dst, 4, 4, false);
        }
        finally { System.Console.SetOut(stdout); System.Console.SetError(stderr); }
        Assert.Null(dst);
        Assert.Contains("Can not use Adjust.Invert() function, system does not support RenderTextures.", log.ToString());
        // Only the function's name is checked for this call's warning.
        Assert.Contains("Adjust.CopyAndScale()", log.ToString());
        // The source's own pixels are unchanged by all four calls.
        Assert.Equal(new[] { Color.red, Color.blue }, src.GetPixels(0, 0, 2, 1));
    }
}
