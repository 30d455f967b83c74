/*
 * Stretches each rope segment's graphic to match the physics gap of its SimpleRope segment.
 * InitializeUpdate runs every frame until the rope has segments and a Graphics child exists. It
 * then collects one graphic transform per segment, once. After that, SegmentUpdate moves and
 * scales each graphic every frame from the rope's capsule size and that segment's gap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class NiceBoatRopeEffect : MonoBehaviour
    {
        [NonSerialized]
        public SimpleRope rope;
        [NonSerialized]
        public List<Transform> segmentTransList;
        [NonSerialized]
        public bool initializeTag;

        void Awake()
        {
            rope = GetComponent<SimpleRope>();
        }

        void Update()
        {
            InitializeUpdate();
            SegmentUpdate();
        }

        void InitializeUpdate()
        {
            if(!initializeTag)
            {
                // An empty segment list means the rope has not built its segments yet, so
                // collection is tried again next frame.
                if(rope.segmentList.Count<=0)
                {
                    return;
                }
                Transform graphicsTrans = transform.Find("Graphics");
                if (graphicsTrans)
                {
                    Transform segmentGroup = graphicsTrans.Find("SegmentGroup");
                    segmentTransList = new List<Transform>();
                    for (int tempI = 0; tempI < rope.segmentList.Count; tempI++)
                    {
                        // Child names are 1-based, so segment index 0 maps to "Segment (1)", and
                        // each one must contain a child named "Segment".
                        string name = "Segment (" + (tempI + 1).ToString() + ")";
                        segmentTransList.Add(segmentGroup.Find(name).Find("Segment"));
                    }
                    initializeTag = true;
                }
            }
        }

        void SegmentUpdate()
        {
            if(!initializeTag)
            {
                return;
            }
            for(int tempI = 0; tempI<segmentTransList.Count; tempI++)
            {
                // The length covers the capsule plus the gap and is never shorter than the
                // capsule's diameter. With height 1, gap 0.2 and radius 0.3, it is max(1.2, 0.6) =
                // 1.2.
                float capLength = Mathf.Max(rope.capsuleHeight + rope.segmentList[tempI].gap, rope.capsuleRadius * 2.0f);

                // The centre moves up by half of the extra length, so 1.2 against a height of 1
                // shifts it by 0.1.
                float yCenter = rope.capsuleCenter+0.5f*(capLength-rope.capsuleHeight);
                segmentTransList[tempI].localPosition = new Vector3(0, yCenter, 0);
                // The extra length counts twice against the height, so in the same case the scale
                // is 1 + 2*0.2/1 = 1.4; it is applied on the local z axis.
                float yScale = 1.0f + 2.0f * (capLength-rope.capsuleHeight)/rope.capsuleHeight;
                segmentTransList[tempI].localScale = new Vector3(1, 1, yScale);
            }
        }
    }
}
