/*
 * Follows the players from above. In multiplayer mode, each LateUpdate measures the first two
 * players' spread on x and z and turns it into a 0 to 1 factor against two frame sizes. That
 * factor sets a height between zoomMax and zoomMin, and mainPos eases toward the players' average
 * position. The rig is then placed at mainPos raised by zoom, and the child camera looks at
 * mainPos. CheckModifications reapplies this without player input, and the frustum helper gives
 * the ground area seen from the current height.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYBEZO
{
    public class GameCamera : MonoBehaviour
    {
        public bool multiplayer;

        public float zoom;

        [SerializeField] private float delay;

        [Space]
        public float zoomMin;
        public float zoomMax;

        [Space]
        public Vector3 zoomTriggerMinFrame;
        public Vector3 zoomTriggerMaxFrame;

        [SerializeField] private Camera cam;

        [SerializeField] private Vector3 playersDistance;
        [SerializeField] private Vector3 playersDistanceFactor;

        public bool drawGizmos;

        [SerializeField] private List<Transform> players;
        [HideInInspector] public Vector3 mainPos;

        public bool autoUpdateInEditor;
        
        private Vector3 lastPlayerPos;
        private Plane[] planes;
        private Plane frontPlane;
        private Vector3 planePos;

        private float zoomLerpSpeed = 0.05f;
        void Start()
        {
            cam = GetComponentInChildren<Camera>();
        }

        void LateUpdate()
        {
            //recenter           
            if (multiplayer)
            {
                CalculatePlayersDistance();

                Vector3 barycenter = CalculateBarycenter();
                // Moves a fraction deltaTime × delay of the gap each frame. With delay 5 at 60
                // fps, that is about 8% of the remaining distance per frame.
                mainPos = Vector3.Lerp(mainPos, barycenter, Time.deltaTime * delay);

                CalculateZoom();
                float z = this.transform.localPosition.z;
                z = Mathf.Lerp(z, zoom, zoomLerpSpeed);
            }

            //apply zoom offset
            this.transform.localPosition = mainPos + Vector3.up * zoom;

            //recenter
            cam.transform.LookAt(mainPos);
        }

        public Vector3 CalculateBarycenter()
        {
            Vector3 barycenter = Vector3.zero;
            // With zero or one player listed, the result is the world origin.
            if (players.Count > 1)
            {
                for (int i = 0; i < players.Count; i++)
                {
                    barycenter += players[i].position;
                }
                barycenter /= players.Count;
            }
            else
            {
                barycenter = Vector3.zero;
            }

            return barycenter;
        }

        //compute the distance between the two players
        private void CalculatePlayersDistance()
        {
            // Reads only the first two list entries, so the list must hold at least two players.
            playersDistance = new Vector3(Mathf.Abs(players[1].position.x - players[0].position.x), 0, Mathf.Abs(players[1].position.z - players[0].position.z));            
            playersDistanceFactor = playersDistance;
            // A spread at or above the max frame gives 0, and at or below the min frame gives 1.
            // For example, with min x 10 and max x 30, a spread of 20 gives 0.5.
            playersDistanceFactor = new Vector3(Mathf.InverseLerp(zoomTriggerMaxFrame.x, zoomTriggerMinFrame.x, playersDistanceFactor.x), 0, Mathf.InverseLerp(zoomTriggerMaxFrame.z, zoomTriggerMinFrame.z, playersDistanceFactor.z));
           
        }

        //compute the zoom according to the distance
        public void CalculateZoom()
        {
            // The smaller factor, the axis nearer its max frame, sets the zoom. Factor 0 gives
            // zoomMax and 1 gives zoomMin, so factors of 0.5 on x and 0.8 on z give the midpoint.
            if (playersDistanceFactor.x < playersDistanceFactor.z)
            {
                zoom = Mathf.Lerp(zoomMax, zoomMin, playersDistanceFactor.x);
            }
            else
            {
                zoom = Mathf.Lerp(zoomMax, zoomMin, playersDistanceFactor.z);
            }

        }

        private void GetPlayersInScene()
        {
            PlayerBehaviour[] _players = FindObjectsOfType<PlayerBehaviour>();               
        }

        public Vector3 CalculateCameraFrustrum(Vector3 offset)
        {
            // Visible height at distance |y| is 2·|y|·tan(fov/2). For y 20 and a 60° view, that is
            // about 23.1, and at 16:9 the width is about 41.1.
            float frustumHeight = 2.0f * Mathf.Abs(this.transform.position.y) * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float frustumWidth = frustumHeight * cam.aspect;
            // The offset widens both extents, and y carries mainPos.y.
            return new Vector3(frustumWidth + offset.x, mainPos.y, frustumHeight + offset.z);            
        }

        public void CalculateCameraCollider(Vector3 offset)
        {
            Vector3 frustrum = CalculateCameraFrustrum(offset);
            frustrum.y = 50;
        }

        //apply calculations when the players change position without the player input
        public void CheckModifications()
        {
            if (players.Count > 0)
            {
                // In multiplayer the full LateUpdate recalculation runs. Otherwise the rig snaps
                // straight to the first player with no smoothing.
                if (multiplayer)
                {
                    if (lastPlayerPos != players[0].position)
                    {
                        LateUpdate();
                    }
                }
                else              
                {
                    if (lastPlayerPos != players[0].position)
                    {
                        mainPos = players[0].position;
                        // Sets the world position, unlike LateUpdate, which sets the local one.
                        this.transform.position = mainPos + Vector3.up * zoom;
                    }
                }
                               
            }
        }

        /// <summary>
        /// Outlines the rectangle between the min and max corners on the y = 0 plane. Gizmos
        /// drawing works only inside Unity's gizmo callbacks.
        /// </summary>
        private void DrawFrame(Vector3 min, Vector3 max)
        {
            Gizmos.DrawLine(new Vector3(min.x, 0, min.z), new Vector3(max.x, 0, min.z));
            Gizmos.DrawLine(new Vector3(min.x, 0, max.z), new Vector3(max.x, 0, max.z));
            Gizmos.DrawLine(new Vector3(min.x, 0, min.z), new Vector3(min.x, 0, max.z));
            Gizmos.DrawLine(new Vector3(max.x, 0, min.z), new Vector3(max.x, 0, max.z));
        }
    }
}
