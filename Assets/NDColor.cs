/*
 * Central table of UI materials and colors for the menu, top menu and avatar menu. The materials
 * load through Resources.Load from the UI/Material resource folder when the class is first used,
 * and Resources.Load yields null for any path it cannot find.
 */
using UnityEngine;
public class NDColor
{
    // Gradient
    public enum Gradient
    {
        UIGradient_Color_1,
        UIGradient_Color_1_2,
        UIGradient_Color_1_3,
        UIGradient_Color_2,
        UIGradient_Color_3,
        UIGradient_Color_4,
        UIGradient_Color_5
    }

    // Menu
    public static bool CodeEnabled_Menu = false;
    public static Material Material_MenuButton = Resources.Load<Material>("UI/Material/UIGradient_Color_1_3");
    public static Material Material_MenuButtonImage = Resources.Load<Material>("UI/Material/UIGradient_Color_1_2");
    public static Material Material_MenuCloseButton = Resources.Load<Material>("UI/Material/UIGradient_Color_3");
    public readonly static Color Color_MenuButtonText = new Color(1f, 0.8f, 0.168f, 1f);

    // TopMenu
    public static bool CodeEnabled_TopMenu = false;
    /// <summary>
    /// Left null, unlike the other materials.
    /// </summary>
    public static Material Material_TopMenuButton = null;
    public static Material Material_TopMenuButtonBg = Resources.Load<Material>("UI/Material/UIGradient_Color_1_1");
    /// <summary>
    /// Opaque black.
    /// </summary>
    public readonly static Color Color_TopMenuButtonIn = new Color(0f, 0f, 0f, 1f);

    // AvatarMenu
    public static bool CodeEnabled_AvatarMenu = false;
    public static Material Material_AvatarMenuButton = Resources.Load<Material>("UI/Material/UIGradient_Color_1_3");
    public static Material Material_AvatarMenuButtonImage = Resources.Load<Material>("UI/Material/UIGradient_Color_1_2");
    public readonly static Color Color_AvatarMenuButtonText = new Color(1f, 0.8f, 0.168f, 1f);
}
