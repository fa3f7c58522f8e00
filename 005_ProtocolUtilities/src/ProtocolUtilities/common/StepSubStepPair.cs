/*
 * Mutable pair of step and substep numbers with value equality, a hash of step * 1000 + substep,
 * and text such as "2-9".
 */
namespace ProtocolUtilities.common
{
    public class StepSubStepPair
    {
        private int m_step;
        private int m_subStep;

        public int Step
        {
            get { return m_step; }
        }

        public int SubStep
        {
            get { return m_subStep; }
        }

        public StepSubStepPair(int step, int subStep)
        {
            this.m_step = step;
            this.m_subStep = subStep;
        }

        /// <summary>
        /// Changing a pair stored as a hash set entry or dictionary key changes its hash, so update
        /// it only outside such collections.
        /// </summary>
        public void UpdatePair(int step, int subStep)
        {
            this.m_step = step;
            this.m_subStep = subStep;
        }

        public override bool Equals(object obj)
        {
            StepSubStepPair pair = obj as StepSubStepPair;
            if (pair == null)
                return false;

            return this.Step == pair.Step && this.SubStep == pair.SubStep;
        }


        public override int GetHashCode()
        {
            // (2, 9) hashes as 2009; a substep of 1000 or more can share a hash, as (1, 1000) and
            // (2, 0) do.
            return (this.Step * 1000 + this.SubStep).GetHashCode();
        }
        
        public override string ToString()
        {
            return string.Format("{0}-{1}", m_step, m_subStep);
        }
    }
}
