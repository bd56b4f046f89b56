/*
 * Recolors single colors and whole textures with brightness/contrast, hue, saturation, lightness,
 * levels, color-space conversion, blend-mode overlays, inversion and alpha shaping. The Color
 * overloads do the math directly on the CPU and keep the source alpha except in Alpha. Each
 * Texture2D overload sets up a material from one hidden shader found by name and enables keywords
 * for one adjustment. It then blits the source through a fixed pass index into a pooled temporary
 * RenderTexture and reads the result back into a new Texture2D. Around the readback, the caller's
 * active RenderTexture is saved and then restored before the temporary is released. When
 * RenderTextures are unsupported, a texture method logs a warning and returns the source, and
 * CopyAndScale returns without assigning the destination.
 */
using UnityEngine;

namespace VacuumShaders.TextureAdjustments
{
    /// <summary>
    /// Adjust methods
    /// </summary>
    public static class Adjust
    {
        #region Color

        /// <summary>
        /// Brightness and contrast are percentages centered on zero: each becomes a factor (value +
        /// 100) / 100, so 0 leaves the color unchanged and -100 gives a factor of 0. The color is
        /// scaled by the brightness factor, then its distance from a pivot gray is scaled by the
        /// contrast factor. Example with the default 0.5 pivot: r = 0.6, brightness 0, contrast 100
        /// gives (0.6 * 1 - 0.5) * 2 + 0.5 = 0.7.
        /// </summary>
        public static Color BrightnessContrast(Color _srcColor, float _brightness, float _contrast, float _redCoeff = 0.5f, float _greenCoeff = 0.5f, float _blueCoeff = 0.5f)
        {
            // Pivot for the contrast stretch, one value per channel taken from the coefficients.
            // Its alpha only keeps the arithmetic well formed, because the result's alpha is
            // replaced below.
            Color _grayScale = new Color(_redCoeff, _greenCoeff, _blueCoeff, _srcColor.a);

            // The multiply and subtract also act on alpha, which is why alpha is not taken from
            // this result.
            Color _dstColor = ((_srcColor * ((_brightness + 100) * 0.01f) - _grayScale) * ((_contrast + 100) * 0.01f) + _grayScale);

            // Only RGB is clamped to [0,1]; alpha comes straight from the source.
            return new Color(Mathf.Clamp01(_dstColor.r), Mathf.Clamp01(_dstColor.g), Mathf.Clamp01(_dstColor.b), _srcColor.a);
        }

        /// <summary>
        /// Hue is an angle in degrees, saturation runs from -100 to 100 and lightness is a
        /// percentage from -100 to 100. Hue and saturation are applied together as one 3x3 matrix
        /// built from the luma weights 0.299, 0.587 and 0.114. Lightness is applied afterwards as a
        /// scale toward black or a blend toward white.
        /// </summary>
        public static Color HueSaturationLightness(Color _srcColor, float _hue, float _saturation, float _lightness)
        {
            // The angle is negated before the cos/sin terms, which sets the direction the hue
            // turns for a positive input.
            float _angle = _hue * -1;
            // The saturation mapping is piecewise: -100 gives 0 (fully gray), 0 gives 1
            // (unchanged), 50 gives 2 and 100 gives 3. Raising saturation therefore goes further
            // than lowering it for the same magnitude.
            float _colorSat = (_saturation <= 0.0f ? (_saturation / 100.0f) + 1.0f : (_saturation / 50.0f) + 1.0f);
            float _colorLightness = _lightness * 0.01f;

            // vsu and vsw are the cosine and sine of the angle, scaled by saturation. With hue 0
            // and saturation 0: vsu = 1 and vsw = 0, so the red row becomes (0.299 + 0.701, 0.587
            // - 0.587, 0.114 - 0.114) = (1, 0, 0), the identity. With saturation -100 both are 0,
            // so every channel becomes the luma 0.299r + 0.587g + 0.114b.
            float _vsu = _colorSat * Mathf.Cos(_angle * 3.14159265f / 180.0f);
            float _vsw = _colorSat * Mathf.Sin(_angle * 3.14159265f / 180.0f);

            // Every channel of this starting value is overwritten; alpha is set from the source
            // further down.
            Color _dstColor = Color.clear;

            _dstColor.r = (0.299f + 0.701f * _vsu + 0.168f * _vsw) * _srcColor.r
            + (0.587f - 0.587f * _vsu + 0.330f * _vsw) * _srcColor.g
            + (0.114f - 0.114f * _vsu - 0.497f * _vsw) * _srcColor.b;

            _dstColor.g = (0.299f - 0.299f * _vsu - 0.328f * _vsw) * _srcColor.r
            + (0.587f + 0.413f * _vsu + 0.035f * _vsw) * _srcColor.g
            + (0.114f - 0.114f * _vsu + 0.292f * _vsw) * _srcColor.b;

            _dstColor.b = (0.299f - 0.300f * _vsu + 1.250f * _vsw) * _srcColor.r
            + (0.587f - 0.588f * _vsu - 1.050f * _vsw) * _srcColor.g
            + (0.114f + 0.886f * _vsu - 0.203f * _vsw) * _srcColor.b;

            // Negative lightness scales toward black: -50 gives a factor of 1 + (-0.5) = 0.5, so r
            // = 0.8 becomes 0.4. Zero or positive lightness blends toward white: 50 turns r = 0.2
            // into (1 - 0.2) * 0.5 + 0.2 = 0.6. No clamp follows, so values from the matrix that
            // are outside [0,1] pass through.
            if (_colorLightness < 0)
            {
                _colorLightness = 1.0f + _colorLightness;

                _dstColor.r = _dstColor.r * _colorLightness;
                _dstColor.g = _dstColor.g * _colorLightness;
                _dstColor.b = _dstColor.b * _colorLightness;
            }
            else
            {
                _dstColor.r = (1.0f - _dstColor.r) * _colorLightness + _dstColor.r;
                _dstColor.g = (1.0f - _dstColor.g) * _colorLightness + _dstColor.g;
                _dstColor.b = (1.0f - _dstColor.b) * _colorLightness + _dstColor.b;
            }

            _dstColor.a = _srcColor.a;

            return _dstColor;
        }

        /// <summary>
        /// The same hue matrix as HueSaturationLightness, with saturation fixed at 1 and no
        /// lightness step. Hue 0 gives cos = 1 and sin = 0, which is the identity. Alpha is copied
        /// from the source.
        /// </summary>
        public static Color Hue(Color _srcColor, float _hue)
        {
            float _angle = _hue * -1;

            float _vsu = Mathf.Cos(_angle * 3.14159265f / 180.0f);
            float _vsw = Mathf.Sin(_angle * 3.14159265f / 180.0f);

            Color _dstColor = Color.clear;

            _dstColor.r = (0.299f + 0.701f * _vsu + 0.168f * _vsw) * _srcColor.r
            + (0.587f - 0.587f * _vsu + 0.330f * _vsw) * _srcColor.g
            + (0.114f - 0.114f * _vsu - 0.497f * _vsw) * _srcColor.b;

            _dstColor.g = (0.299f - 0.299f * _vsu - 0.328f * _vsw) * _srcColor.r
            + (0.587f + 0.413f * _vsu + 0.035f * _vsw) * _srcColor.g
            + (0.114f - 0.114f * _vsu + 0.292f * _vsw) * _srcColor.b;

            _dstColor.b = (0.299f - 0.300f * _vsu + 1.250f * _vsw) * _srcColor.r
            + (0.587f - 0.588f * _vsu - 1.050f * _vsw) * _srcColor.g
            + (0.114f + 0.886f * _vsu - 0.203f * _vsw) * _srcColor.b;

            _dstColor.a = _srcColor.a;

            return _dstColor;
        }

        /// <summary>
        /// The HueSaturationLightness matrix with the angle fixed at zero, so _colorSat takes the
        /// place of vsu and the sine terms drop out. The saturation mapping is the same: 0 gives 1
        /// (identity), -100 gives 0 (every channel becomes the luma), and 100 gives 3. The result
        /// is not clamped.
        /// </summary>
        public static Color Saturation(Color _srcColor, float _saturation)
        {
            float _colorSat = (_saturation <= 0.0f ? (_saturation / 100.0f) + 1.0f : (_saturation / 50.0f) + 1.0f);

            Color _dstColor = Color.clear;

            _dstColor.r = (0.299f + 0.701f * _colorSat) * _srcColor.r
            + (0.587f - 0.587f * _colorSat) * _srcColor.g
            + (0.114f - 0.114f * _colorSat) * _srcColor.b;

            _dstColor.g = (0.299f - 0.299f * _colorSat) * _srcColor.r
            + (0.587f + 0.413f * _colorSat) * _srcColor.g
            + (0.114f - 0.114f * _colorSat) * _srcColor.b;

            _dstColor.b = (0.299f - 0.300f * _colorSat) * _srcColor.r
            + (0.587f - 0.588f * _colorSat) * _srcColor.g
            + (0.114f + 0.886f * _colorSat) * _srcColor.b;

            _dstColor.a = _srcColor.a;

            return _dstColor;
        }

        /// <summary>
        /// Input and output bounds are given on a 0 to 255 scale and divided by 255 here; gamma is
        /// used as given. One value drives all three channels.
        /// </summary>
        public static Color Levels(Color _srcColor, float _inputMin, float _inputMax, float _inputGamma, float _outputMin, float _outputMax)
        {
            Color _vInputMin = new Color(_inputMin / 255, _inputMin / 255, _inputMin / 255, 1);
            Color _vInputMax = new Color(_inputMax / 255, _inputMax / 255, _inputMax / 255, 1);
            Color _vInputGamma = new Color(_inputGamma, _inputGamma, _inputGamma, 1);
            Color _vOutputMin = new Color(_outputMin / 255, _outputMin / 255, _outputMin / 255, 1);
            Color _vOutputMax = new Color(_outputMax / 255, _outputMax / 255, _outputMax / 255, 1);

            return Adjust_Level(ref _srcColor, ref _vInputMin, ref _vInputMax, ref _vInputGamma, ref _vOutputMin, ref _vOutputMax);
        }

        /// <summary>
        /// Per-channel form of Levels, with separate R, G and B values for every bound and for
        /// gamma. The 0 to 255 scaling is the same.
        /// </summary>
        public static Color Levels(Color _srcColor, float _inputMinR, float _inputMinG, float _inputMinB, float _inputMaxR, float _inputMaxG, float _inputMaxB, float _inputGammaR, float _inputGammaG, float _inputGammaB, float _outputMinR, float _outputMinG, float _outputMinB, float _outputMaxR, float _outputMaxG, float _outputMaxB)
        {
            Color _vInputMin = new Color(_inputMinR / 255, _inputMinG / 255, _inputMinB / 255, 1);
            Color _vInputMax = new Color(_inputMaxR / 255, _inputMaxG / 255, _inputMaxB / 255, 1);
            Color _vInputGamma = new Color(_inputGammaR, _inputGammaG, _inputGammaB, 1);
            Color _vOutputMin = new Color(_outputMinR / 255, _outputMinG / 255, _outputMinB / 255, 1);
            Color _vOutputMax = new Color(_outputMaxR / 255, _outputMaxG / 255, _outputMaxB / 255, 1);

            return Adjust_Level(ref _srcColor, ref _vInputMin, ref _vInputMax, ref _vInputGamma, ref _vOutputMin, ref _vOutputMax);
        }

        /// <summary>
        /// Remaps each RGB channel in four steps: subtract inputMin and clamp at 0; divide by the
        /// input range and clamp at 1; raise to 1/gamma; interpolate between the output bounds. The
        /// ref parameters are only read. Preconditions: inputMax must differ from inputMin and
        /// gamma must be nonzero in every channel, because both are divisors. Example: 0.5 with
        /// inputs 0..255, gamma 2 and outputs 0..255 gives 0.5^0.5 = 0.707.
        /// </summary>
        static Color Adjust_Level(ref Color _srcColor, ref Color _inputMin, ref Color _inputMax, ref Color _inputGamma, ref Color _outputMin, ref Color _outputMax)
        {
            Color _dstColor = _srcColor - _inputMin;
            _dstColor = new Color(Mathf.Max(_dstColor.r, 0), Mathf.Max(_dstColor.g, 0), Mathf.Max(_dstColor.b, 0), 1);

            Color _inputRange = _inputMax - _inputMin;
            _dstColor = new Color(_dstColor.r / _inputRange.r, _dstColor.g / _inputRange.g, _dstColor.b / _inputRange.b, 1);
            _dstColor = new Color(Mathf.Min(_dstColor.r, 1), Mathf.Min(_dstColor.g, 1), Mathf.Min(_dstColor.b, 1), 1);

            // Using the reciprocal means a gamma above 1 brightens midtones: 0.25^(1/2) = 0.5.
            Color _gammaPow = new Color(1.0f / _inputGamma.r, 1.0f / _inputGamma.g, 1.0f / _inputGamma.b, 1);
            _dstColor = new Color(Mathf.Pow(_dstColor.r, _gammaPow.r), Mathf.Pow(_dstColor.g, _gammaPow.g), Mathf.Pow(_dstColor.b, _gammaPow.b), 1);

            // Mathf.Lerp clamps its t to [0,1], so the result stays within the output bounds.
            // Alpha is taken from the original source.
            return new Color(Mathf.Lerp(_outputMin.r, _outputMax.r, _dstColor.r), Mathf.Lerp(_outputMin.g, _outputMax.g, _dstColor.g), Mathf.Lerp(_outputMin.b, _outputMax.b, _dstColor.b), _srcColor.a);
        }

        /// <summary>
        /// Convert color to colorSpace
        /// </summary>
        public static Color ColorSpace(Color _srcColor, TEXTUREADJUSTMENTS_COLORSPACE _colorSpace)
        {
            // Linear selects Color.linear, which converts gamma-space values to linear. Every
            // other value, including Gamma, falls through to Color.gamma.
            if (_colorSpace == TEXTUREADJUSTMENTS_COLORSPACE.Linear)
            {
                return _srcColor.linear;
            }

            return _srcColor.gamma;
        }

        /// <summary>
        /// Blend color with overlay color
        /// </summary>
        public static Color ColorOverlay(Color _srcColor, Color _overlayColor, TEXTUREADJUSTMENTS_BLEND_MODE _blendMode, float _blendIntensity)
        {
            // Builds the fully blended color for the mode, forces its alpha to the source alpha,
            // then mixes source and blend by the intensity clamped to [0,1]. Example, Multiply:
            // src 0.8 and overlay 0.5 blend to 0.4, and intensity 0.5 gives 0.8 + (0.4 - 0.8) *
            // 0.5 = 0.6.
            Color colorBlended;

            switch (_blendMode)
            {
                // A mode not listed below returns the source as is and skips the intensity mix.
                default:
                    return colorBlended = _srcColor;

                // Normal takes the overlay unclamped; the final Lerp then mixes it in by
                // intensity.
                case TEXTUREADJUSTMENTS_BLEND_MODE.Normal: colorBlended = _overlayColor; break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Darken: colorBlended = Saturate(Min(_overlayColor, _srcColor)); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Multiply: colorBlended = _overlayColor * _srcColor; break;
                // ColorBurn divides by the overlay. An overlay channel of 0 makes the quotient
                // infinite, which Saturate clamps, so the channel comes out 0.
                case TEXTUREADJUSTMENTS_BLEND_MODE.ColorBurn: colorBlended = Saturate(Color.white - Divide(Color.white - _srcColor, _overlayColor)); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.LinearBurn: colorBlended = Saturate(_overlayColor + _srcColor - Color.white); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Lighten: colorBlended = Saturate(Max(_overlayColor, _srcColor)); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Screen: colorBlended = Saturate(Color.white - (Color.white - _overlayColor) * (Color.white - _srcColor)); break;
                // ColorDodge divides by (1 - overlay), so an overlay channel of 1 drives the
                // quotient to infinity, which Saturate clamps to 1.
                case TEXTUREADJUSTMENTS_BLEND_MODE.ColorDodge: colorBlended = Saturate(Divide(_srcColor, Color.white - _overlayColor)); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.LinearDodge: colorBlended = Saturate(_overlayColor + _srcColor); break;
                // Color.gray is 0.5 in each channel. Step picks per channel: where the source is
                // above 0.5 it uses the screen-style term 1 - (1 - 2(s - 0.5))(1 - o), otherwise
                // 2so. Example s = 0.25, o = 0.5 gives 2 * 0.25 * 0.5 = 0.25.
                case TEXTUREADJUSTMENTS_BLEND_MODE.Overlay: colorBlended = Saturate(Step(ref _srcColor, Color.gray, Color.white - (Color.white - 2 * (_srcColor - Color.gray)) * (Color.white - _overlayColor), 2 * _srcColor * _overlayColor)); break;
                // Same two terms as Overlay, but the overlay decides the branch and the roles of
                // source and overlay are swapped.
                case TEXTUREADJUSTMENTS_BLEND_MODE.HardLight: colorBlended = Saturate(Step(ref _overlayColor, Color.gray, Color.white - (Color.white - 2 * (_overlayColor - Color.gray)) * (Color.white - _srcColor), 2 * _overlayColor * _srcColor)); break;
                // For overlay channels above 0.5 the result is s / (2(1 - o)); otherwise it is 1 -
                // (1 - s) / (2o). Either divisor can be zero at the ends of the range.
                case TEXTUREADJUSTMENTS_BLEND_MODE.VividLight: colorBlended = Saturate(Step(ref _overlayColor, Color.gray, Divide(_srcColor, (Color.white - _overlayColor) * 2), Color.white - Divide((Color.white - _srcColor) * 0.5f, _overlayColor))); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.LinearLight: colorBlended = Saturate(Step(ref _overlayColor, Color.gray, _srcColor + 2 * _overlayColor - Color.white, _srcColor + 2 * (_overlayColor - Color.gray))); break;
                // For overlay above 0.5 the result is max(s, 2(o - 0.5)); otherwise it is min(s,
                // 2o). Example o = 0.25, s = 0.8 gives min(0.8, 0.5) = 0.5.
                case TEXTUREADJUSTMENTS_BLEND_MODE.PinLight: colorBlended = Saturate(Step(ref _overlayColor, Color.gray, Max(_srcColor, 2 * (_overlayColor - Color.gray)), Min(_srcColor, 2 * _overlayColor))); break;
                // Averages source and overlay, then rounds each channel to 0 or 1. Example 0.6 and
                // 0.5 average 0.55, which rounds to 1.
                case TEXTUREADJUSTMENTS_BLEND_MODE.HardMix: colorBlended = Saturate(Round(0.5f * (_overlayColor + _srcColor))); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Difference: colorBlended = Saturate(Abs(_overlayColor - _srcColor)); break;
                // The result is 0.5 - 2(o - 0.5)(s - 0.5). Example o = s = 1 gives 0.5 - 0.5 = 0,
                // and an overlay of 0.5 gives 0.5 whatever the source.
                case TEXTUREADJUSTMENTS_BLEND_MODE.Exclusion: colorBlended = Saturate(Color.gray - 2 * (_overlayColor - Color.gray) * (_srcColor - Color.gray)); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Subtract: colorBlended = Saturate(_srcColor - _overlayColor); break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Divide: colorBlended = Saturate(Divide(_srcColor, _overlayColor)); break;
            }

            // Several helpers build a Color from three values, which sets alpha to 1, and Saturate
            // clamps alpha. This line restores the source alpha so the blend never changes it.
            colorBlended.a = _srcColor.a;

            return Color.Lerp(_srcColor, colorBlended, Mathf.Clamp01(_blendIntensity));
        }

        /// <summary>
        /// Flips RGB within the 0 to 1 range and keeps alpha.
        /// </summary>
        public static Color Invert(Color _srcColor)
        {
            return new Color(1 - _srcColor.r, 1 - _srcColor.g, 1 - _srcColor.b, _srcColor.a);
        }

        /// <summary>
        /// Shapes alpha in order: optional inversion, power, scale by strength with a clamp, then
        /// offset with a clamp. RGB is untouched. Example a = 0.5, power 2, strength 2, offset 0.1:
        /// 0.25, then 0.5, then 0.6. The first clamp means the offset is added to a value already
        /// inside [0,1].
        /// </summary>
        public static Color Alpha(Color _srcColor, bool _invert, float _power, float _strength, float _offset)
        {
            float _alpha = _invert ? 1 - _srcColor.a : _srcColor.a;

            _alpha = Mathf.Pow(_alpha, _power);

            _alpha = Mathf.Clamp01(_alpha * _strength);

            _alpha = Mathf.Clamp01(_alpha + _offset);

            return new Color(_srcColor.r, _srcColor.g, _srcColor.b, _alpha);
        }

        #endregion

        #region Texture

        /// <summary>
        /// GPU version of the color overload, using the brightness/contrast keyword and shader pass
        /// 6. The other texture adjustments follow the same steps as this one: build a material,
        /// set keywords and values, blit into a temporary target, make it active, read pixels into
        /// a new texture, then restore the active target and release the temporary. The returned
        /// texture has the source's size.
        /// </summary>
        public static Texture2D BrightnessContrast(Texture2D _srcTexture, float _brightness, float _contrast, float _redCoeff = 0.5f, float _greenCoeff = 0.5f, float _blueCoeff = 0.5f)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.BrightnessContrast() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            // HideAndDontSave keeps this runtime-only material out of the hierarchy and stops it
            // being saved with the scene.
            _mat.hideFlags = HideFlags.HideAndDontSave;

            // Assigning the array replaces any keywords already enabled, so only this adjustment's
            // shader variant is active.
            _mat.shaderKeywords = new string[1] { "V_ADJUST_BRIGHTNESSCONTRAST_ON" };

            _mat.SetFloat("_brightness", _brightness);
            _mat.SetFloat("_contrast", _contrast);
            _mat.SetFloat("_redCoeff", _redCoeff);
            _mat.SetFloat("_greenCoeff", _greenCoeff);
            _mat.SetFloat("_blueCoeff", _blueCoeff);

            // Pooled target at the source size. It must go back through ReleaseTemporary, which
            // the method does at the end.
            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            // Saved so the caller's render target can be restored once the readback is done.
            RenderTexture _tempActive = RenderTexture.active;

            // ReadPixels copies from whichever RenderTexture is active, so the temporary must be
            // active before reading. The pass index passed to Blit picks the shader pass that
            // runs.
            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 6);

            // Created with Unity's default format and mip settings for this constructor; only the
            // size is taken from the source.
            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            // Apply uploads the pixels just read on the CPU to the GPU copy of the texture.
            // Without it, rendering would not see them.
            _dstTexture.Apply();

            RenderTexture.active = null;
            // Restores the caller's active target before the temporary goes back to the pool.
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Same GPU steps, using the HSL keyword, the three HSL values and pass 3.
        /// </summary>
        public static Texture2D HueSaturationLightness(Texture2D _srcTexture, float _hue, float _saturation, float _lightness)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.HueSaturationLightness() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { "V_ADJUST_HUESATURATIONLIGHTNESS_ON" };

            _mat.SetFloat("_hue", _hue);
            _mat.SetFloat("_saturation", _saturation);
            _mat.SetFloat("_lightness", _lightness);

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 3);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Uses the same keyword as HueSaturationLightness but shader pass 4, and sets only _hue.
        /// </summary>
        public static Texture2D Hue(Texture2D _srcTexture, float _hue)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.Hue() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { "V_ADJUST_HUESATURATIONLIGHTNESS_ON" };

            _mat.SetFloat("_hue", _hue);

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 4);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Uses the HSL keyword with pass 5 and sets only _saturation.
        /// </summary>
        public static Texture2D Saturation(Texture2D _srcTexture, float _saturation)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.Saturation() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { "V_ADJUST_HUESATURATIONLIGHTNESS_ON" };

            _mat.SetFloat("_saturation", _saturation);

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 5);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// The bounds are scaled from 0 to 255 exactly as in the color overload, sent as Vector4s
        /// with w = 1, and run through pass 2.
        /// </summary>
        public static Texture2D Levels(Texture2D _srcTexture, float _inputMin, float _inputMax, float _inputGamma, float _outputMin, float _outputMax)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.Levels() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { "V_ADJUST_LEVELS_ON" };

            _mat.SetVector("_inputMin", new Vector4(_inputMin / 255, _inputMin / 255, _inputMin / 255, 1));
            _mat.SetVector("_inputMax", new Vector4(_inputMax / 255, _inputMax / 255, _inputMax / 255, 1));
            _mat.SetVector("_inputGamma", new Vector4(_inputGamma, _inputGamma, _inputGamma, 1));
            _mat.SetVector("_outputMin", new Vector4(_outputMin / 255, _outputMin / 255, _outputMin / 255, 1));
            _mat.SetVector("_outputMax", new Vector4(_outputMax / 255, _outputMax / 255, _outputMax / 255, 1));

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 2);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Per-channel form; each bound and gamma is packed as (R, G, B, 1) for pass 2.
        /// </summary>
        public static Texture2D Levels(Texture2D _srcTexture, float _inputMinR, float _inputMinG, float _inputMinB, float _inputMaxR, float _inputMaxG, float _inputMaxB, float _inputGammaR, float _inputGammaG, float _inputGammaB, float _outputMinR, float _outputMinG, float _outputMinB, float _outputMaxR, float _outputMaxG, float _outputMaxB)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.Levels() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { "V_ADJUST_LEVELS_ON" };

            _mat.SetVector("_inputMin", new Vector4(_inputMinR / 255, _inputMinG / 255, _inputMinB / 255, 1));
            _mat.SetVector("_inputMax", new Vector4(_inputMaxR / 255, _inputMaxG / 255, _inputMaxB / 255, 1));
            _mat.SetVector("_inputGamma", new Vector4(_inputGammaR, _inputGammaG, _inputGammaB, 1));
            _mat.SetVector("_outputMin", new Vector4(_outputMinR / 255, _outputMinG / 255, _outputMinB / 255, 1));
            _mat.SetVector("_outputMax", new Vector4(_outputMaxR / 255, _outputMaxG / 255, _outputMaxB / 255, 1));

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 2);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Convert texture to colorSpace
        /// </summary>
        public static Texture2D ColorSpace(Texture2D _srcTexture, TEXTUREADJUSTMENTS_COLORSPACE _colorSpace)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.ColorSpace() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { _colorSpace == TEXTUREADJUSTMENTS_COLORSPACE.Gamma ? "V_ADJUST_COLORSPACE_GAMMA" : "V_ADJUST_COLORSPACE_LINEAR" };

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 1);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Blend texture with overlay color
        /// </summary>
        public static Texture2D ColorOverlay(Texture2D _srcTexture, Color _overlayColor, TEXTUREADJUSTMENTS_BLEND_MODE _blendMode, float _blendIntensity)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.ColorOverlay() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            return ColorOverlay(_srcTexture, _overlayColor, null, Vector2.one, Vector2.zero, TEXTUREADJUSTMENTS_BLEND_ALPHAMODE.None, _blendMode, _blendIntensity);
        }

        /// <summary>
        /// Blend texture with overlay color + texture
        /// </summary>
        public static Texture2D ColorOverlay(Texture2D _srcTexture, Color _overlayColor, Texture2D _overlayTexture, Vector2 _overlayTextureTiling, Vector2 _overlayTextureOffset, TEXTUREADJUSTMENTS_BLEND_ALPHAMODE _alphaMode, TEXTUREADJUSTMENTS_BLEND_MODE _blendMode, float _blendIntensity)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.ColorOverlay() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            string _modeKeyword = "V_ADJUST_COLOROVERLAY_NORMAL";
            string _AlphaModeKeyword = "V_ADJUST_COLOROVERLAY_BLEND_ALPHAMODE_NONE";

            switch (_blendMode)
            {
                case TEXTUREADJUSTMENTS_BLEND_MODE.Normal:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_NORMAL";
                    break;

                case TEXTUREADJUSTMENTS_BLEND_MODE.Darken:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_DARKEN";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Multiply:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_MULTIPLY";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.ColorBurn:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_COLORBURN";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.LinearBurn:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_LINEARBURN";
                    break;

                case TEXTUREADJUSTMENTS_BLEND_MODE.Lighten:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_LIGHTEN";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Screen:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_SCREEN";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.ColorDodge:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_COLORDODGE";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.LinearDodge:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_LINEARDODGE";
                    break;

                case TEXTUREADJUSTMENTS_BLEND_MODE.Overlay:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_OVERLAY";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.HardLight:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_HARDLIGHT";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.VividLight:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_VIVIDLIGHT";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.LinearLight:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_LINEARLIGHT";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.PinLight:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_PINLIGHT";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.HardMix:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_HARDMIX";
                    break;

                case TEXTUREADJUSTMENTS_BLEND_MODE.Difference:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_DIFFERENCE";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Exclusion:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_EXCLUSION";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Subtract:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_SUBTRACT";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_MODE.Divide:
                    _modeKeyword = "V_ADJUST_COLOROVERLAY_DIVIDE";
                    break;
            }

            switch (_alphaMode)
            {
                case TEXTUREADJUSTMENTS_BLEND_ALPHAMODE.SourceAlpha:
                    _AlphaModeKeyword = "V_ADJUST_COLOROVERLAY_BLEND_ALPHAMODE_SOURCEALPHA";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_ALPHAMODE.SourceAlphaInvert:
                    _AlphaModeKeyword = "V_ADJUST_COLOROVERLAY_BLEND_ALPHAMODE_SOURCEALPHA_INVERT";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_ALPHAMODE.TextureAlpha:
                    _AlphaModeKeyword = "V_ADJUST_COLOROVERLAY_BLEND_ALPHAMODE_TEXTURE_ALPHA";
                    break;
                case TEXTUREADJUSTMENTS_BLEND_ALPHAMODE.TextureAlphaInvert:
                    _AlphaModeKeyword = "V_ADJUST_COLOROVERLAY_BLEND_ALPHAMODE_TEXTURE_ALPHA_INVERT";
                    break;
            }

            // Both keywords are enabled together, and any previously enabled keywords are dropped.
            _mat.shaderKeywords = new string[2] { _modeKeyword, _AlphaModeKeyword };

            // Color and Vector2 convert implicitly to Vector4; tiling and offset get zero z and w.
            _mat.SetVector("_blendColor", _overlayColor);
            // Can be null when called from the color-only overload.
            _mat.SetTexture("_blendTexture", _overlayTexture);
            _mat.SetVector("_blendTextureTiling", _overlayTextureTiling);
            _mat.SetVector("_blendTextureOffset", _overlayTextureOffset);
            // Clamped to [0,1] here, matching the clamp in the Color overload.
            _mat.SetFloat("_blendIntensity", Mathf.Clamp01(_blendIntensity));

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 7);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Uses the invert keyword with pass 8 and needs no other values.
        /// </summary>
        public static Texture2D Invert(Texture2D _srcTexture)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.Invert() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            //Material
            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { "V_ADJUST_INVERT_ON" };

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 8);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        /// <summary>
        /// Inversion is chosen by keyword rather than by a value. The offset is clamped to [-1,1]
        /// before upload, and the method runs pass 9.
        /// </summary>
        public static Texture2D Alpha(Texture2D _srcTexture, bool _invert, float _power, float _strength, float _offset)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.Alpha() function, system does not support RenderTextures.");
                return _srcTexture;
            }

            Material _mat = new Material(Shader.Find("Hidden/VacuumShaders/Texture Adjustments"));
            _mat.hideFlags = HideFlags.HideAndDontSave;

            _mat.shaderKeywords = new string[1] { _invert ? "V_ADJUST_ALPHA_INVERT_ON" : "V_ADJUST_ALPHA_ON" };

            _mat.SetFloat("_alphaPow", _power);
            _mat.SetFloat("_alphaStrength", _strength);
            _mat.SetFloat("_alphaOffset", Mathf.Clamp(_offset, -1, 1));

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_srcTexture.width, _srcTexture.height);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            Graphics.Blit(_srcTexture, _tempTexture, _mat, 9);

            Texture2D _dstTexture = new Texture2D(_srcTexture.width, _srcTexture.height);
            _dstTexture.ReadPixels(new Rect(0, 0, _dstTexture.width, _dstTexture.height), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);

            return _dstTexture;
        }

        #endregion

        #region General

        /// <summary>
        /// Copies at the source size with bilinear filtering and a non-linear destination.
        /// </summary>
        public static void CopyAndScale(ref Texture2D _srcTexture, ref Texture2D _dstTexture, bool _mipmap)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.CopyAndScale() function, system does not support RenderTextures.");
                return;
            }

            Adjust.CopyAndScale(ref _srcTexture, ref _dstTexture, _srcTexture.width, _srcTexture.height, _mipmap, FilterMode.Bilinear, false);
        }

        /// <summary>
        /// Copies at the source size with the given filter and a non-linear destination.
        /// </summary>
        public static void CopyAndScale(ref Texture2D _srcTexture, ref Texture2D _dstTexture, bool _mipmap, FilterMode _filterMode)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.CopyAndScale() function, system does not support RenderTextures.");
                return;
            }

            Adjust.CopyAndScale(ref _srcTexture, ref _dstTexture, _srcTexture.width, _srcTexture.height, _mipmap, _filterMode, false);
        }

        /// <summary>
        /// Copies at the source size, forwarding the filter and color-space flag.
        /// </summary>
        public static void CopyAndScale(ref Texture2D _srcTexture, ref Texture2D _dstTexture, bool _mipmap, FilterMode _filterMode, bool _linear)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.CopyAndScale() function, system does not support RenderTextures.");
                return;
            }

            Adjust.CopyAndScale(ref _srcTexture, ref _dstTexture, _srcTexture.width, _srcTexture.height, _mipmap, _filterMode, _linear);
        }

        /// <summary>
        /// Scales to the given size with bilinear filtering and a non-linear destination.
        /// </summary>
        public static void CopyAndScale(ref Texture2D _srcTexture, ref Texture2D _dstTexture, int _newWidth, int _newHeight, bool _mipmap)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.CopyAndScale() function, system does not support RenderTextures.");
                return;
            }

            Adjust.CopyAndScale(ref _srcTexture, ref _dstTexture, _newWidth, _newHeight, _mipmap, FilterMode.Bilinear, false);
        }

        /// <summary>
        /// Scales to the given size with the given filter and a non-linear destination.
        /// </summary>
        public static void CopyAndScale(ref Texture2D _srcTexture, ref Texture2D _dstTexture, int _newWidth, int _newHeight, bool _mipmap, FilterMode _filterMode)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.CopyAndScale() function, system does not support RenderTextures.");
                return;
            }

            Adjust.CopyAndScale(ref _srcTexture, ref _dstTexture, _newWidth, _newHeight, _mipmap, _filterMode, false);
        }

        /// <summary>
        /// Blit with no material copies the source, scaled to the temporary's size. The result is
        /// read into a new ARGB32 texture that replaces the caller's variable through ref. _mipmap
        /// controls whether that texture has a mip chain, and _linear marks its data as linear
        /// rather than sRGB.
        /// </summary>
        public static void CopyAndScale(ref Texture2D _srcTexture, ref Texture2D _dstTexture, int _newWidth, int _newHeight, bool _mipmap, FilterMode _filterMode, bool _linear)
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                Debug.LogWarning("Can not use Adjust.CopyAndScale() function, system does not support RenderTextures.");
                return;
            }

            RenderTexture _tempTexture = RenderTexture.GetTemporary(_newWidth, _newHeight);
            _tempTexture.Create();

            RenderTexture _tempActive = RenderTexture.active;

            RenderTexture.active = _tempTexture;
            // With no material, Blit copies and stretches the source to the new width and height.
            Graphics.Blit(_srcTexture, _tempTexture);

            _dstTexture = null;
            // The new width and height must match the temporary, because ReadPixels below reads
            // that exact rectangle.
            _dstTexture = new Texture2D(_newWidth, _newHeight, TextureFormat.ARGB32, _mipmap, _linear);
            // Applies only to the copy; the source's filter mode is left as it was.
            _dstTexture.filterMode = _filterMode;
            _dstTexture.ReadPixels(new Rect(0, 0, _newWidth, _newHeight), 0, 0);
            _dstTexture.Apply();

            RenderTexture.active = null;
            RenderTexture.active = _tempActive;
            RenderTexture.ReleaseTemporary(_tempTexture);
        }

        #endregion

        /// <summary>
        /// Per-channel quotient that keeps _c1's alpha. Zero divisors follow float rules, and the
        /// blend modes then pass the result through Saturate.
        /// </summary>
        static Color Divide(Color _c1, Color _c2)
        {
            return new Color(_c1.r / _c2.r, _c1.g / _c2.g, _c1.b / _c2.b, _c1.a);
        }

        /// <summary>
        /// Picks per channel: _c1 where the source is strictly above the threshold, otherwise _c2,
        /// so a channel equal to 0.5 takes _c2. The ref argument is only read. The three-value
        /// constructor makes alpha 1.
        /// </summary>
        static Color Step(ref Color _sourceColor, Color _step, Color _c1, Color _c2)
        {
            return new Color(_sourceColor.r > _step.r ? _c1.r : _c2.r, _sourceColor.g > _step.g ? _c1.g : _c2.g, _sourceColor.b > _step.b ? _c1.b : _c2.b);
        }

        /// <summary>
        /// Rounds RGB; alpha becomes 1 through the three-value constructor.
        /// </summary>
        static Color Round(Color _sourceColor)
        {
            return new Color(Mathf.Round(_sourceColor.r), Mathf.Round(_sourceColor.g), Mathf.Round(_sourceColor.b));
        }

        /// <summary>
        /// Absolute value per RGB channel; alpha becomes 1.
        /// </summary>
        static Color Abs(Color _sourceColor)
        {
            return new Color(Mathf.Abs(_sourceColor.r), Mathf.Abs(_sourceColor.g), Mathf.Abs(_sourceColor.b));
        }

        /// <summary>
        /// Per-channel minimum; alpha is taken from the first argument.
        /// </summary>
        static Color Min(Color _c1, Color _c2)
        {
            return new Color(Mathf.Min(_c1.r, _c2.r), Mathf.Min(_c1.g, _c2.g), Mathf.Min(_c1.b, _c2.b), _c1.a);
        }

        /// <summary>
        /// Per-channel maximum; alpha is taken from the first argument.
        /// </summary>
        static Color Max(Color _c1, Color _c2)
        {
            return new Color(Mathf.Max(_c1.r, _c2.r), Mathf.Max(_c1.g, _c2.g), Mathf.Max(_c1.b, _c2.b), _c1.a);
        }

        /// <summary>
        /// Clamps all four channels, alpha included, to [0,1]; infinities from Divide clamp to 0 or
        /// 1.
        /// </summary>
        static Color Saturate(Color _srcColor)
        {
            return new Color(Mathf.Clamp01(_srcColor.r), Mathf.Clamp01(_srcColor.g), Mathf.Clamp01(_srcColor.b), Mathf.Clamp01(_srcColor.a));
        }
    }
}
