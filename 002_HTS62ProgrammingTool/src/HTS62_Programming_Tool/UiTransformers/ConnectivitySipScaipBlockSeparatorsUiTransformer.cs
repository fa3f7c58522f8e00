using HTS62_Programming_Tool.controls;

namespace HTS62_Programming_Tool.UiTransformers
{
    /// <summary>
    /// Marks the first step of each block with a separator. Checking only substep 0 keeps the child
    /// steps from getting one too.
    /// </summary>
    static class ConnectivitySipScaipBlockSeparatorsUiTransformer
    {
        /*
         * Steps:
            222	Param Set 1 Sip User Name
            223	Param Set 1 Secondary Sip User Name
            224	Param Set 1 Sip Server Name
            290	Param Set 2 Sip User Name
            291	Param Set 2 Secondary Sip User Name
            292	Param Set 2 Sip Server Name
            ...

            Only the first step is identified using the SubSteps property,
            other ones are children
         */
        const int ParamSet1SipUserName = 222;
        const int ParamSet2SipUserName = 290;
        const int ParamSet3SipUserName = 299;
        /// <summary>
        /// Blocks start at this SIM PIN step and at the first SIP user name of each parameter set.
        /// </summary>
        const int SimCardPinCodeGsmModule = 0x2F;

        public static void Apply(ref HTSProgrammingField extThis)
        {
            if (extThis.Step.m_subStep == 0)
            {
                switch(extThis.Step.m_step)
                {
                    case SimCardPinCodeGsmModule:
                    case ParamSet1SipUserName:
                    case ParamSet2SipUserName:
                    case ParamSet3SipUserName:
                        extThis.ShowSeparator = true;
                        break;
                }
            }
        }
    }
}
