/*
 * Shows an integer count with a prefix. Add and Set only mark a change, and the next Update
 * redraws the text and plays the tremble once.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Biped
{
	public class TempCounter : MonoBehaviour
	{
		public Text text;
		public SimpleDisplayScaleTremble scaleTremble;
		public int startCount;
		[System.NonSerialized]
		public int count;
		[System.NonSerialized]
		public bool countChangeTag = false;
		public string prefix = "";
		void Start()
		{
			count = startCount;
		}
		void Update()
		{
			if (countChangeTag)
			{
				text.text = prefix + count;
				scaleTremble.Tremble();
				countChangeTag = false;
			}
		}
		public void Add(int addCount)
		{
			countChangeTag = true;
			count += addCount;
		}
		public void Set(int setCount)
		{
			// Setting the current value marks nothing, so there is no redraw or tremble.
			if (setCount != count)
			{
				countChangeTag = true;
				count = setCount;
			}
		}
	}
}
