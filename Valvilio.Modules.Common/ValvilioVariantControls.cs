/*
 * Sequential values rather than bit flags, so a variant group names one control kind.
 */
namespace Valvilio.Modules.Common
{
    public enum ValvilioVariantControls
    {
        None = 0,
        TextBox = 1,
        DropDownList = 2,
        CheckBoxList = 3,
        RadioButtonList = 4,
        Grid = 5
    }
}
