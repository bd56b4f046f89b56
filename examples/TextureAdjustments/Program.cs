// Adjusts each colour given as "r,g,b,a" (floats 0..1) on the command line, or three fixed colours, and prints the results.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using VacuumShaders.TextureAdjustments;

// With no arguments, three sample colours are used: opaque red, a half-transparent blue-green and
// opaque mid grey.
string[] inputs = args.Length > 0 ? args : new[] { "1,0,0,1", "0.2,0.6,0.8,0.5", "0.5,0.5,0.5,1" };
// Each entry pairs the label that gets printed with the function that adjusts one Color.
var adjustments = new (string name, Func<Color, Color> adjust)[]
{
    ("BrightnessContrast(20, 30)", c => Adjust.BrightnessContrast(c, 20, 30)),
    ("HueSaturationLightness(90, -50, 10)", c => Adjust.HueSaturationLightness(c, 90, -50, 10)),
    ("Levels(20..230, gamma 1.5, 0..255)", c => Adjust.Levels(c, 20, 230, 1.5f, 0, 255)),
    ("ColorSpace(Linear)", c => Adjust.ColorSpace(c, TEXTUREADJUSTMENTS_COLORSPACE.Linear)),
    ("ColorOverlay(orange, Screen, 0.5)", c => Adjust.ColorOverlay(c, new Color(1f, 0.5f, 0f), TEXTUREADJUSTMENTS_BLEND_MODE.Screen, 0.5f)),
    ("Invert", c => Adjust.Invert(c)),
    ("Alpha(invert)", c => Adjust.Alpha(c, true, 1, 1, 0)),
};
foreach (string input in inputs)
{
    // The invariant culture reads "0.5" as a half whatever the machine's locale; a part that isn't
    // a number throws and ends the run.
    float[] v = input.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    // Alpha defaults to 1, so "0.2,0.6,0.8" is opaque; fewer than three parts throws, and parts
    // after the fourth are ignored.
    Color color = new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
    Console.WriteLine(color);
    // Each adjustment starts from the parsed colour, not from the previous result, and the label
    // is padded to 36 characters so the results line up.
    foreach (var a in adjustments) Console.WriteLine($"  {a.name,-36} {a.adjust(color)}");
}
