/*
 * Turns on block separators for a programming field only when its CMI version is at least
 * CmiVersion38. It applies the recipients transformer and then the connectivity transformer to the
 * same field, and leaves older versions unchanged.
 */
using HTS62_Programming_Tool.controls;

namespace HTS62_Programming_Tool.UiTransformers
{
    public static class CmiBasedProgrammingFieldUiTransform
    {
        public static void ApplyAllTransformations(ref HTSProgrammingField forPrgmField, int withCmiVersion)
        {
            if (withCmiVersion >= CmiVersionsType.CmiVersion38)
            {
                RecipientsUiBlocksSeparatorsTransformer.Apply(ref forPrgmField);
                ConnectivitySipScaipBlockSeparatorsUiTransformer.Apply(ref forPrgmField);
            }
        }
    }
}
