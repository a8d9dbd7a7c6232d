// Stands in for Rg.Plugins.Popup's MoveAnimationOptions (the popup package is not served here).
namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// Where a popup comes in from and goes out to.
    /// </summary>
    public enum MoveAnimationOptions
    {
        Center,
        Right
    }
}
