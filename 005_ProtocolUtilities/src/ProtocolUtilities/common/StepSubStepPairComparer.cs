/*
 * Orders StepSubStepPair values by step, then by substep, after moving a few steps to other sort
 * positions.
 */
using System.Collections.Generic;

namespace ProtocolUtilities.common
{
    public class StepSubStepPairComparer<T> : IComparer<T>
    {
        /// <summary>
        /// If either argument is not a StepSubStepPair, including null, the two count as equal, so
        /// such items get no defined order.
        /// </summary>
        public int Compare(T x, T y)
        {
            StepSubStepPair pair1 = x as StepSubStepPair;
            StepSubStepPair pair2 = y as StepSubStepPair;

            if (pair1 == null)
            {
                return 0;
            }
            if (pair2 == null)
            {
                return 0;
            }

            int comparestep = CompareStep(pair1.Step, pair2.Step);
            if (comparestep != 0)
            {
                return comparestep;
            }

            return CompareSubStep(pair1.SubStep, pair2.SubStep);
        }

        private int CompareStep(int step1, int step2)
        {
            float fstep1 = ForceStepValue(step1);
            float fstep2 = ForceStepValue(step2);

            if (fstep1 > fstep2)
            {
                return 1;
            }
            if (fstep2 > fstep1)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Steps 10, 80, 90 and 110 sort just before the next ten; for example, 19.5 lies between
        /// 19 and 20. Step 4 sorts as 40, tying with step 40 so the substep decides. Steps 4, 5, 10
        /// and 20 thus order as 5, 10, 20, 4.
        /// </summary>
        private float ForceStepValue(int step)
        {
            switch(step)
            {
                case 10:
                    return 19.5f;

                case 4:
                    return 40.0f;

                case 80:
                    return 89.5f;

                case 90:
                    return 99.5f;
                
                case 110:
                    return 119.5f;

                default:
                    return step;
            }
        }

        /// <summary>
        /// Substeps compare as plain integers, with no remapping.
        /// </summary>
        private int CompareSubStep(int subStep1, int subStep2)
        {
            if (subStep1 > subStep2)
            {
                return 1;
            }
            if (subStep2 > subStep1)
            {
                return -1;
            }
            return 0;
        }
    }
}
