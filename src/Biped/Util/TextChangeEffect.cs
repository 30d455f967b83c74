/*
 * Animates a UI Text counting from its previous number to a new one. Setting the text property
 * starts a coroutine that moves the shown value by changeScale every changeTimeTick seconds and
 * plays the animator's "UI_star01" state on each step in between. The last step snaps to the exact
 * target. A new value stops any running count and starts again from the last stored target, not
 * from the number on screen. If the object is inactive, the target is written at once, because
 * coroutines cannot run there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Biped.Util
{
    public class TextChangeEffect : MonoBehaviour
    {
        Text _textComponent;
        int _numValue;
        Coroutine _changeRoutine;

        public float changeTimeTick;
        public int changeScale;
        public Animator anim;

        void Awake()
        {
            _textComponent = GetComponent<Text>();
            _numValue = 0;
        }

        public int text
        {
            get
            {
                return _numValue;
            }

            set
            {
                // Setting the same value does nothing. The count starts from the old _numValue,
                // which is updated only after the coroutine is started.
                if (value != _numValue)
                {
                    ChangeNumber(_numValue, value);
                    _numValue = value;
                }
            }
        }

        void ChangeNumber(int from, int to)
        {
            if (gameObject.activeInHierarchy==false)
            {
                _textComponent.text = to.ToString();
                return;
            }

            if (_changeRoutine != null)
                StopCoroutine(_changeRoutine);
            _changeRoutine = StartCoroutine(ChangeTick(from, to));
        }

        /// <summary>
        /// Example: from 10 to 25 with changeScale 10, it shows 20 and waits. Next, 30 passes 25,
        /// so it shows 25 and stops. Counting down works the same way with subtraction.
        /// </summary>
        IEnumerator ChangeTick( int from,  int to)
        {
            while (to != from)
            {
                if (from < to)
                {
                    from += changeScale;
                    if (from >= to)
                    {
                        _textComponent.text = to.ToString();
                        break;
                    }
                    else
                    {
                        _textComponent.text = from.ToString();
                        anim.Play("UI_star01");
                    }
                }
                else
                {
                    from -= changeScale;
                    if (from <= to)
                    {
                        _textComponent.text = to.ToString();
                        break;
                    }
                    else
                    {
                        _textComponent.text = from.ToString();
                        anim.Play("UI_star01");
                    }
                }

                yield return new WaitForSeconds(changeTimeTick);
            }
           
        }

        [ContextMenu("test")]
        public void TestChange()
        {
            // Counts from 0 to a random value from 1 to 9998, since the integer Random.Range
            // excludes its upper bound. It does not update _numValue.
            ChangeNumber(0, UnityEngine.Random.Range(1, 9999));
        }
    }
}
