/*
 * Names the button styles a caller can choose from.
 */
namespace Valvilio.Modules.Common
{
    public enum ValvilioButtonType
    {
        Normal,
        Small,
        White,
        Red,
        Orange
    }
}
