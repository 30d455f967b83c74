using UnityEngine;

namespace LevelEditor
	{
	/// <summary>
	/// Configuration file used by the level editor.
	/// </summary>
	public class ConfigLevel : MonoBehaviour
		{
		/// <summary>
		/// These values are set in the Inspector. The getters below only read them, so nothing in
		/// this class changes them at run time.
		/// </summary>
		[SerializeField]
		[Tooltip("If enabled, then objects that have an equal resource path, position, rotation and scale are detected as duplicate. Only one duplicate is saved, the others are destroyed. Users often generate duplicates by clicking the 'duplicate' button or using Ctrl+D.")]
		private bool m_isRemoveDuplicatesOnSave = true;

		/// <summary>
		/// The icon size is in pixels and is not range-checked here. Zero or negative values pass
		/// straight through LevelIconWidth and LevelIconHeight.
		/// </summary>
		[SerializeField]
		[Tooltip("The width of the level icon texture that is captured when the 'Render Level Icon' button is clicked.")]
		private int m_levelIconWidth = 256;
		[SerializeField]
		[Tooltip("The height of the level icon texture that is captured when the 'Render Level Icon' button is clicked.")]
		private int m_levelIconHeight = 256;

		/// <summary>
		/// Gets whether the level editor will remove duplicate objects when saving a level
		/// </summary>
		/// <value><c>true</c> if remove duplicates on save; otherwise, <c>false</c>.</value>
		public bool IsRemoveDuplicatesOnSave 
			{
			get
				{
				return m_isRemoveDuplicatesOnSave; 
				}


			}

		/// <summary>
		/// Gets the width of the level icon texture that is captured when the 'Render Level Icon' button is clicked.
		/// </summary>
		/// <value>level icon width</value>
		public int LevelIconWidth
			{
			get
				{
				return m_levelIconWidth;
				}
			}

		/// <summary>
		/// Gets the height of the level icon texture that is captured when the 'Render Level Icon' button is clicked.
		/// </summary>
		/// <value>level icon height</value>
		public int LevelIconHeight
			{
			get
				{
				return m_levelIconHeight;
				}
			}


		}
	}
