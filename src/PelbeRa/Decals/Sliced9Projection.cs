/*
 * Lays out nine child projection renderers as a nine-slice panel over a box every frame, in edit
 * mode as well as play mode. Each border keeps a fixed world size, while the middle row and column
 * stretch to fill the box collider's scaled X and Z extents. Each slice gets a texture tiling and
 * offset, a local scale, and a local position centred on the box. After layout, the panel colour
 * and trigger colour are applied and every renderer's properties are pushed.
 */
using System.Collections.Generic; 
using UnityEngine;
using UnityEngine.Rendering; 
using Biped;
namespace PelbeRa.Decals {
    [ExecuteInEditMode]
    public class Sliced9Projection : AOIBehaviour {

        /// <summary>
        /// Texture fractions, from 0 to 1, taken by each border; the middle slices get 1 minus the
        /// two opposite borders, so left + right and top + bottom must stay below 1 for their
        /// tiling to stay positive.
        /// </summary>
        public float left;
        public float right;
        public float top;
        public float bottom;
        /// <summary>
        /// World length of a whole texture span for the borders: with baseSize 4 and left 0.25, the
        /// left column is 1 unit wide whatever the box size.
        /// </summary>
        public float baseSize;

        /// <summary>
        /// Every ProjectionRenderer found on this object and its children at Awake; renderers added
        /// later are not included.
        /// </summary>
        ProjectionRenderer[] projectRenderers;

        public ProjectionRenderer leftTop;
        public ProjectionRenderer leftMiddle;
        public ProjectionRenderer leftBottom;
        public ProjectionRenderer middleTop;
        public ProjectionRenderer middleMiddle;
        public ProjectionRenderer middleBottom;
        public ProjectionRenderer rightTop;
        public ProjectionRenderer rightMiddle;
        public ProjectionRenderer rightBottom;
        public List<ProjectionRenderer> TriggerIconList;
        /// <summary>
        /// When unset, the box is treated as 1 by 1.
        /// </summary>
        public BoxCollider boxCollider;

        public Color color;

        public Color TriggerColor;

        [ReadOnly]
        public int activeCnt = 0;

        public bool ColorUpdate = true;

        void Awake() {
            projectRenderers = GetComponentsInChildren<ProjectionRenderer>();
        }

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {

            // Only X and Z of boxSize are used, so the panel lies in the local XZ plane.
            Vector3 boxSize = Vector3.one;

            if ( boxCollider ) {
                boxSize = Vector3.Scale( boxCollider.size, boxCollider.transform.lossyScale );
            }

            if ( leftTop ) {
                // This corner samples the texture span left by top, starting at 0, 0.
                leftTop.Tiling = new Vector2( left, top );
				leftTop.Offset = new Vector2( 0, 0 );

				var tf = leftTop.transform;
                tf.localScale = new Vector3( baseSize * left, baseSize * top, 1 );

                // Each slice is placed by its minimum corner: origin is that corner measured from
                // the box's minimum X/Z corner, half moves the point to the slice centre, and
                // subtracting half the box re-centres on the box; box X 10, baseSize 4 and left
                // 0.25 give scale 1 and X = 0.5 + 0 - 5 = -4.5.
                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( 0 - 0, 0 - 0 );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( leftMiddle ) {
                leftMiddle.Tiling = new Vector2( left, 1 - top - bottom );
                leftMiddle.Offset = new Vector2( 0, top );

				var tf = leftMiddle.transform;
                // The middle row's height is the box depth minus both fixed borders, so box Z 6,
                // baseSize 4, top 0.25 and bottom 0.25 give 4; nothing clamps it, so it reaches
                // zero or below once baseSize * (top + bottom) reaches the box depth.
                tf.localScale = new Vector3( baseSize * left, boxSize.z - baseSize * (top + bottom), 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( 0, baseSize * top );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( leftBottom ) {
                leftBottom.Tiling = new Vector2( left, bottom );
                leftBottom.Offset = new Vector2( 0, 1 - bottom );

				var tf = leftBottom.transform;
                tf.localScale = new Vector3( baseSize * left, baseSize * bottom, 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                // Bottom slices start at the far Z edge minus their own height, so their edges
                // line up with the box.
                Vector2 origin = new Vector2( 0, boxSize.z - baseSize * bottom );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( middleTop ) {
                middleTop.Tiling = new Vector2( 1 - left - right, top );
                middleTop.Offset = new Vector2( left, 0 );

				var tf = middleTop.transform;
                tf.transform.localScale = new Vector3( boxSize.x - baseSize * (left + right), baseSize * top, 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( baseSize * left, 0 );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( middleMiddle ) {
                middleMiddle.Tiling = new Vector2( 1 - left - right, 1 - top - bottom );
                middleMiddle.Offset = new Vector2( left, top );

				var tf = middleMiddle.transform;
				// With box 10 by 6, baseSize 4 and all borders 0.25, this gives an 8 by 4 slice
				// whose corner origin (1, 1) centres it at (0, 0).
				tf.localScale = new Vector3( boxSize.x - baseSize * (left + right), boxSize.z - baseSize * (top + bottom), 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( baseSize * left, baseSize * top );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( middleBottom ) {
                middleBottom.Tiling = new Vector2( 1 - left - right, bottom );
                middleBottom.Offset = new Vector2( left, 1 - bottom );

				var tf = middleBottom.transform;
				tf.localScale = new Vector3( boxSize.x - baseSize * (left + right), baseSize * bottom, 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( baseSize * left, boxSize.z - baseSize * bottom );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( rightTop ) {
                rightTop.Tiling = new Vector2( right, top );
                rightTop.Offset = new Vector2( 1 - right, 0 );

				var tf = rightTop.transform;
                tf.localScale = new Vector3( baseSize * right, baseSize * top, 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( boxSize.x - baseSize * right, 0 );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( rightMiddle ) {
                rightMiddle.Tiling = new Vector2( right, 1 - top - bottom );
                rightMiddle.Offset = new Vector2( 1 - right, top );

				var tf = rightMiddle.transform;
                tf.localScale = new Vector3( baseSize * right, boxSize.z - baseSize * (top + bottom), 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( boxSize.x - baseSize * right, baseSize * top );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( rightBottom ) {
                rightBottom.Tiling = new Vector2( right, bottom );
                rightBottom.Offset = new Vector2( 1 - right, 1 - bottom );

				var tf = rightBottom.transform;
				tf.localScale = new Vector3( baseSize * right, baseSize * bottom, 1 );

                Vector2 half = new Vector2( tf.localScale.x, tf.localScale.y ) * 0.5f;
                Vector2 origin = new Vector2( boxSize.x - baseSize * right, boxSize.z - baseSize * bottom );
                tf.localPosition = new Vector3( half.x + origin.x - boxSize.x * 0.5f, 0, half.y + origin.y - boxSize.z * 0.5f );
            }

            if ( projectRenderers != null ) {
                for ( int i = 0; i < projectRenderers.Length; i++ ) {
                    // The panel colour goes to every renderer first, so the trigger colour set
                    // next overrides it on the active icons.
                    projectRenderers[i].SetColor( 0, color );
                }

                if ( ColorUpdate && TriggerIconList != null ) {
                    // Both activeCnt and the list count bound the loop, so a count larger than the
                    // list does no harm.
                    for ( int i = 0; i < activeCnt && i < TriggerIconList.Count; i++ ) {
                        TriggerIconList[i].SetColor( 0, TriggerColor );
                    }
                }

                // UpdateProperties runs after every SetColor call and only over the renderers
                // found at Awake, so a trigger icon's new colour is pushed here only if it is one
                // of those renderers.
                for ( int i = 0; i < projectRenderers.Length; i++ ) {
                    projectRenderers[i].UpdateProperties();
                }

            }
        }
    }

}
