/*
 * Shows a creature's face by writing a frame index into the w component of the _FlipAnim vector on
 * one submesh material of the FaceExpression child's renderer. Expression requests form a stack in
 * listExpData, and the last entry is the one shown. Each Tick first ages timed entries, removing
 * or re-rolling the expired one. It then picks a frame for the top entry from that type's index
 * list when the entry is flagged, and writes the frame. Nothing is set up, and nothing is written,
 * when no FaceExpression child exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureExpression : CreatureComponent
    {
        // Expression
        public enum ExpressionType
        {
            Express_Normal,
            Express_Happy,
            Express_Sad,
            Express_Alert,
            Express_Num
        };

        public class ExpressionData
        {
            public ExpressionType   expType;
            public float            fTime;
            public float            fTimerCount;
            public bool             bForce;
            public bool             bRandom;
            public bool             bSetTime = true;
            public bool             bUpdateMat = true;
        };

        [Header("Idle Expression")]
        public int nSubMeshIndex;
        [Header("Idle Expression")]
        public List<int> listMatIdleExp = new List<int>();

        [Header("Happy Expression")]
        public List<int> listMatHappyExp = new List<int>();
        [Header("Sad Expression")]
        public List<int> listMatSadExp = new List<int>();
        [Header("Alert Expression")]
        public List<int> listMatAlertExp = new List<int>();

        /// <summary>
        /// Indexed by ExpressionType ordinal, so Init must add the lists in enum order.
        /// </summary>
        private List<List<int>>     listExpress = new List<List<int>>();
        private List<ExpressionData>    listExpData = new List<ExpressionData>();

        private FaceExpression          face = null;
        private MeshRenderer        meshRender = null;
        /// <summary>
        /// Each renderer changes its own material copy, so every creature shows its own face.
        /// </summary>
        private IEnumerator         showExpInstance;
        /// <summary>
        /// Keeps its value between ticks. 0 counts as no frame and leaves the material unchanged.
        /// </summary>
        private int                 nIndexExpress = 0;
        /// <summary>
        /// Highest frame index that may be written to _FlipAnim.
        /// </summary>
        private const int MaxExpressCount = 16;
        private Material            curMat = null;

        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_Expression; }
        }

        public override void Init(EntityID entityID, int tickID)
        {
            base.Init(entityID, tickID);
            face = GetComponentInChildren<FaceExpression>(true);
            if (face)
            {
                meshRender = face.gameObject.GetComponent<MeshRenderer>();
                listExpress.Add(listMatIdleExp);
                listExpress.Add(listMatHappyExp);
                listExpress.Add(listMatSadExp);
                listExpress.Add(listMatAlertExp);
                SetExpression(ExpressionType.Express_Normal);   // first expression
            }            
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            UpdateExpressTimer();
            UpdateExpressMat();
        }

        public void UpdateExpressTimer()
        {
            // Walks from the top down and stops at the first expiry, so at most one entry expires
            // per tick. Timing uses Time.deltaTime, not the tick count.
            for (int i = listExpData.Count - 1; i >= 0; i--)
            {
                if (listExpData[i].bSetTime)
                {
                    listExpData[i].fTime -= Time.deltaTime;

                    if (listExpData[i].fTime <= 0.0f)
                    {
                        if (!listExpData[i].bRandom)
                        {
                            // A non-random timed entry is dropped. If it was the top entry, the
                            // one beneath is shown on the next UpdateExpressMat.
                            listExpData.Remove(listExpData[i]);
                            break;
                        }
                        else
                        {
                            // A random entry reloads its duration and flags a re-pick. For
                            // example, SetExpression(Happy, 2, true) chooses a new happy frame
                            // every 2 seconds until a forced request covers it.
                            listExpData[i].fTime = listExpData[i].fTimerCount;
                            listExpData[i].bUpdateMat = true;
                            break;
                        }
                    }
                }
            }
        }

        public void UpdateExpressMat()
        {
            // listExpress is filled only when a FaceExpression exists, so this return also keeps
            // meshRender from being read while it is null.
            if (listExpress.Count <= 0)
                return;

            int count = listExpData.Count;
            if (count > 0)
            {
                ExpressionData data = listExpData[count - 1];

                if (data.bUpdateMat)
                {
                    int nCount = listExpress[(int)data.expType].Count;
                    if (nCount > 0)
                    {
                        // A random entry picks any list entry in [0, nCount). Otherwise the first
                        // entry of the type's list is used.
                        int nRand = data.bRandom ? Random.Range(0, nCount) : 0;
                        nIndexExpress = listExpress[(int)data.expType][nRand];
                    }

                    data.bUpdateMat = false;
                }

                //Update mat
                if (nIndexExpress > 0 && nIndexExpress <= MaxExpressCount &&
                    nSubMeshIndex >= 0 && meshRender.sharedMaterials.Length > nSubMeshIndex &&
                    meshRender.sharedMaterials[nSubMeshIndex].HasProperty("_FlipAnim"))
                {
                    // Reached only for indexes 1 to MaxExpressCount, and only when the submesh
                    // exists and its shared material exposes _FlipAnim. Only w is replaced; the
                    // other components keep the material's values.
                    Material mat = meshRender.materials[nSubMeshIndex];
                    Vector4 vFlip = mat.GetVector("_FlipAnim");
                    vFlip.w = nIndexExpress;
                    mat.SetVector("_FlipAnim", vFlip);
                }
            }
        }

        public GameObject GetFaceObject()
        {
            GameObject faceObject = null;
            if (face)
            {
                faceObject = face.gameObject;
            }

            return faceObject;
        }

        /// <summary>
        /// A time of 0 or less (the default is -1) makes the entry untimed, so it stays until
        /// another entry covers it. The Normal entry pushed in Init sits at the bottom of the stack
        /// this way.
        /// </summary>
        public void SetExpression(ExpressionType exp, float time = -1.0f, bool random = false, bool bForce = true)
        {
            ExpressionData data = new ExpressionData
            {
                expType = exp,
                fTime = time,
                bForce = bForce,
                bRandom = random,
                fTimerCount = time,
                bUpdateMat = true,
                bSetTime = (time > 0.0f)
            };


            int count = listExpData.Count;
            // A non-forced request goes just below the current top, so it shows only once the top
            // entry expires. On an empty stack it goes straight on top.
            if (!bForce)
            {
                if (count > 0)
                {
                    listExpData.Insert(count - 1, data);
                }
                else
                {
                    listExpData.Add(data);
                }
            }
            else
            {
                if (count > 0)
                {
                    // The covered entry is flagged so that, when the new entry expires, it
                    // re-picks its frame instead of keeping the newer index.
                    listExpData[count - 1].bUpdateMat = true;
                }

                listExpData.Add(data);
            }
        }
    }
}
