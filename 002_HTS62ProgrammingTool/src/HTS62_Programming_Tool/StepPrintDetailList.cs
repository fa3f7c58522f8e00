/*
 * Builds the rows used for printing and export by walking every tab and its step definitions in
 * sub-step order. For each definition it finds or creates the row for that step number and stores
 * the current value (or the definition's default when none is set) in the row's slot for that
 * sub-step. Each slot holds the value's type, its CSV form and its meaning. Rows stay in the order
 * their step numbers are first met.
 */
using System.Collections.Generic;
using System.Linq;
using HTS62_Programming_Tool.Print;

namespace HTS62_Programming_Tool
{
    /// <summary>
    /// The current settings, one line a step with the values of its sub-steps, as they are printed and exported.
    /// </summary>
    public class StepPrintDetailList
    {
        public List<StepPrintDetail> Steps { get; private set; }

        public StepPrintDetailList(HTSCarephoneManager manager)
        {
            Steps = new List<StepPrintDetail>();
            foreach (int tab in manager.GetTabs().Keys)
            {
                foreach (StepSubStepDefinition definition in manager.GetStepsForTab(tab).OrderBy(s => s.m_subStep))
                {
                    // Find keeps one row per step number even when its sub-steps come from several
                    // tabs; the label is taken from the first definition met for that step.
                    StepPrintDetail step = Steps.Find(s => s.Number == definition.m_step);
                    if (step == null)
                    {
                        step = new StepPrintDetail { Number = definition.m_step, Label = definition.m_label };
                        Steps.Add(step);
                    }
                    // Sub-steps 10 and above are skipped, so Values cannot overflow, but their row
                    // has already been created.
                    if (definition.m_subStep < StepPrintDetail.MAX_SUB_STEP)
                    {
                        // A null from the manager means nothing is set, so the definition's
                        // default is shown instead.
                        string value = manager.GetValue(definition) ?? definition.m_defaultValue;
                        string type, meaning;
                        definition.GetValueSignification(value, out type, out meaning);
                        step.Values[definition.m_subStep] = new StepPrintDetailValue { Type = type, Value = CSVExport.GetCSVExportValue(value, type), Meaning = meaning };
                    }
                }
            }
        }
    }

    public class StepPrintDetail
    {
        public const int MAX_SUB_STEP = 10;

        public int Number { get; set; }
        public string Label { get; set; }
        public StepPrintDetailValue[] Values { get; private set; }

        public StepPrintDetail()
        {
            Values = new StepPrintDetailValue[MAX_SUB_STEP];
        }

        /// <summary>
        /// Stops at the first empty slot: with values at sub-steps 0, 1 and 3, only two strings
        /// come back.
        /// </summary>
        public string[] ValuesToStringArray()
        {
            return Values.TakeWhile(v => v != null).Select(v => v.ToString()).ToArray();
        }
    }

    public class StepPrintDetailValue
    {
        public string Type { get; set; }
        public string Value { get; set; }
        public string Meaning { get; set; }

        public override string ToString()
        {
            // Meaning wins when present, otherwise the stored CSV form of the value is shown.
            return string.IsNullOrEmpty(Meaning) ? Value : Meaning;
        }
    }
}
