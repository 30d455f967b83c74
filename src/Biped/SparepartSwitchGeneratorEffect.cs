/*
 * Drives the generator's animator from its open/close state, firing a Close trigger at startup and
 * then an Open or Close trigger once for each change seen in Update; it needs a
 * SparepartSwitchGenerator on the same object.
 */
using UnityEngine;

namespace Biped
{
    public class SparepartSwitchGeneratorEffect : AOIBehaviour
    {
        private SparepartSwitchGenerator generator;

        public Animator animator;

        private SwitchGeneratorState prevState;

        public void Awake()
        {
            generator = GetComponent<SparepartSwitchGenerator>();

            prevState = generator.state;

            animator.SetTrigger("Close");
        }

        public void Update()
        {
            if (prevState != generator.state)
            {
                if (generator.state == SwitchGeneratorState.Open)
                {
                    animator.SetTrigger("Open");
                }
                else
                {
                    animator.SetTrigger("Close");
                }
                prevState = generator.state;
            }
        }
    }
}
