/*
 * Lists kinds of effect configuration entries: two negative values come before labelType at zero,
 * and the rest count upward to MaxType.
 */
namespace CydeRel
{
    public enum EffectConfigType
    {
        titleType = -1,
        splitType = -2,
        labelType = 0,
        checkType,
        colorType,
        sliderType,
        dropdownType,
        folderDropdownType,
        folderSelect,
        fontType,
        listType,
        buttonType,
        sliderListType,
        layoutType,
        animationType,
        MaxType,
    }
}
