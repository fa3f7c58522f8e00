using HTS62_Programming_Tool.controls;

namespace HTS62_Programming_Tool.UiTransformers
{
    /// <summary>
    /// Steps 10 to 19 (0x0A to 0x13), inclusive, each start their own block.
    /// </summary>
    static class RecipientsUiBlocksSeparatorsTransformer
    {
        const int RecipientStartRange = 0x0A;
        const int RecipientEndRange = 0x13;

        /*
         * Steps:
            10 Phone Number #1 
            11 Selection - SMS 1
            12 Selection - SMS 2
            13 Selection - FAX 1
            14 Selection - FAX 2
            15 Selection - Call 1
            16 Selection - Call 2
            17 Selection - PAGER 1 
            18 Selection - PAGER 2
            19 Emails
         */
        public static void Apply(ref HTSProgrammingField extThis)
        {
            // Substep 0 only, so child entries of these steps get no separator.
            if (extThis.Step.m_subStep == 0 &&
                extThis.Step.m_step >= RecipientStartRange &&
                extThis.Step.m_step <= RecipientEndRange)
            {
                extThis.ShowSeparator = true;
            }
        }
    }
}
