/*
 * Tracks a target's progress along a race line loaded as semicolon-separated nodes from a
 * per-track text resource. Init must run before Update can work: it loads the nodes, records which
 * indices are checkpoints, and snaps the current index to the checkpoint nearest the target. Each
 * frame, Update searches a window of nodes around the current index for the one closest to the
 * target's ground position. It moves forward and counts checkpoints when the target advances, and
 * flags wrong way when the target falls back. ResetCar and SkipCarToNextCheckpoint drop a car onto
 * the ground found by raycasts at a node, facing the next node.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public class CatseyesManager : MonoBehaviour
{
    /// <summary>
    /// One ribbon node; Position.y holds the world z coordinate, so every distance is measured on
    /// the ground plane.
    /// </summary>
    public struct RaceLine
    {
        public Vector2 Position;    // position on ground
        public bool CheckPoint;     // is this node a checkpoint ?
    }

    /// <summary>
    /// Half-width of the Update search window: with the current index at 100, nodes 90 to 110 are
    /// checked.
    /// </summary>
    private const int SEGMENT_LENGTH = 10;

    /// <summary>
    /// Distance along the target's forward direction that is added to its sampled position while it
    /// is flagged as going the wrong way.
    /// </summary>
    private const float PREDICT_VALUE = 20.0f;   // the length of prediction factor
    /// <summary>
    /// m_LastCatsEye is moved up only on every eleventh forward advance, because the counter runs
    /// from 0 to 10 before it resets.
    /// </summary>
    private const int RESET_POINT_DISTANCE = 10;

    private int m_CurrentCatsEye;                                   // current targetting segment in ribbon
    private int m_LastCatsEye;                                      // last target segment on ribbon
    private int m_StartPosCatsEye;                                  // start position segment on ribbon
    private int m_nCurrentCheckPoint;								// number of checkpoints passed
    private int m_ResetCounter;                                     // slow down update timer for last catseye

    private bool m_IsWrongWay;

    private List<RaceLine> m_Ribbon = new List<RaceLine>();                 // ribbon ( contain all segments information )
    private List<int> m_CheckPointId = new List<int>();                      // track checkpoint Id

	private Transform m_Target;

    /// <summary>
    /// Static, so every instance writes the same value and the last one updated in a frame wins.
    /// </summary>
    public static float m_TotalProgression = 0;

    public void Init(Transform target)
    {
        m_CurrentCatsEye = 0;
        m_LastCatsEye = 0;
        m_StartPosCatsEye = 0;
        m_nCurrentCheckPoint = 0;
        m_ResetCounter = 0;
        m_IsWrongWay = false;

        m_Ribbon.Clear();
        m_CheckPointId.Clear();

        m_Target = target;

        LoadRibbon();

        // Only checkpoint nodes can be chosen; with no checkpoints the current index stays 0.
        float FinalMin = Mathf.Infinity;
        for (int i = 0; i < m_Ribbon.Count; ++i)
        {
            Vector2 TargetPosition = new Vector2(m_Target.position.x, m_Target.position.z);
            float NextMin = Vector2.Distance(m_Ribbon[i].Position, TargetPosition);
            if (NextMin < FinalMin)
            {
                if (m_Ribbon[i].CheckPoint)
                {
                    m_CurrentCatsEye = i;
                    m_LastCatsEye = i;
                    FinalMin = NextMin;
                }
            }
        }

        m_StartPosCatsEye = m_CurrentCatsEye;
    }

    private void Update()
    {
        // Needs at least one checkpoint. Example: current node 250 and last checkpoint at 500 give
        // 0.5.
        m_TotalProgression = (float)m_CurrentCatsEye / (float)m_CheckPointId[m_CheckPointId.Count - 1];

        // Once the final node is reached, tracking stops, but progression is still refreshed
        // above.
        if (m_CurrentCatsEye + 1 >= m_Ribbon.Count)
        {
            return;
        }

        RaceLine LastCatsEyeData = m_Ribbon[m_CurrentCatsEye];
        int temp = m_CurrentCatsEye;

        // determine position with prediction factor if wrong way
        Vector2 TargetPosition = new Vector2(m_Target.position.x, m_Target.position.z);
        if (m_IsWrongWay)
        {
            TargetPosition += new Vector2(m_Target.forward.x, m_Target.forward.z) * PREDICT_VALUE;
        }

        // determine min / max range to check for catseyes
        int rangeMax = m_CurrentCatsEye + SEGMENT_LENGTH;
        // Clamped to the last valid index: with 300 nodes and the current index at 295, the window
        // ends at 299.
        if (rangeMax > GetCatsEyesCount() - 1)
        {
            rangeMax = GetCatsEyesCount() - 1;
        }

        int rangeMin = m_CurrentCatsEye - SEGMENT_LENGTH;
        if (rangeMin < 0)
        {
            rangeMin = 0;
        }

        // find closest catseyes
        float FinalMin = Mathf.Infinity;
        // The strict comparison below means the lowest index wins when two nodes are equally
        // close.
        int FinalIndex = m_CurrentCatsEye;
        for (int i = rangeMin; i <= rangeMax; i++)
        {
            float NextMin = Vector2.Distance(TargetPosition, m_Ribbon[i].Position);
            if (FinalMin > NextMin)
            {
                FinalMin = NextMin;
                FinalIndex = i;
            }
        }

        // Example with current 100: a closest node of 97 gives -3, which changes nothing; 94 gives
        // -6, which flags wrong way.
        int segsPassed = FinalIndex - m_CurrentCatsEye;
        // moving forward by at least one catseye means right way, falling back more than five means wrong way
        if (segsPassed >= 1)
        {
            m_IsWrongWay = false;
            m_CurrentCatsEye = FinalIndex;
            if (m_ResetCounter >= RESET_POINT_DISTANCE)
            {
                m_LastCatsEye = m_CurrentCatsEye;
                m_ResetCounter = 0;
            }
            else
                ++m_ResetCounter;

            // Every node from the one being left up to the new one is checked. Clearing its flag
            // makes each checkpoint count once.
            for (int n = temp; n < FinalIndex; ++n)
            {
                LastCatsEyeData = m_Ribbon[n];
                if (LastCatsEyeData.CheckPoint)
                {
                    // RaceLine is a struct and the list indexer returns a copy, so the cleared
                    // flag must be written back on the next line.
                    LastCatsEyeData.CheckPoint = false;
                    m_Ribbon[n] = LastCatsEyeData;
                    m_nCurrentCheckPoint++;
                }
            }
        }
        else if (segsPassed < -5)
        {
            // Checkpoint flags cleared earlier stay cleared, so driving forward again does not
            // count them twice.
            m_CurrentCatsEye = FinalIndex;
            m_IsWrongWay = true;
        }
    }

    public void Dispose()
    {

    }

    public void DrawRiboon()
    {
        // Needs at least two checkpoints. Lines are drawn at height 50 from the first to the last
        // checkpoint: green up to the second checkpoint, red from the second-to-last, white
        // between. They must be redrawn each frame to stay visible.
        for (int i = m_CheckPointId[0]; i < m_CheckPointId[m_CheckPointId.Count - 1]; ++i)
        {
            Vector3 A, B;

            A.x = m_Ribbon[i].Position.x;
            A.z = m_Ribbon[i].Position.y;
            A.y = 50;
            B.x = m_Ribbon[i + 1].Position.x;
            B.z = m_Ribbon[i + 1].Position.y;
            B.y = 50;

            if (i <= m_CheckPointId[1])
            {
                Debug.DrawLine(A, B, Color.green);
            }
            else if (i >= m_CheckPointId[m_CheckPointId.Count - 2])
            {
                Debug.DrawLine(A, B, Color.red);
            }
            else
            {
                Debug.DrawLine(A, B, Color.white);
            }
        }
    }

    private void LoadRibbon()
    {
        // Resources path Art/Tracks/<track>/<track>RaceLine.
        string racelinepath = "Art/Tracks/" + GameManager.GetCurrentTrackName() + "/" + GameManager.GetCurrentTrackName() + "RaceLine";

        TextAsset racelineasset = (TextAsset)Resources.Load(racelinepath, typeof(TextAsset));
        StringReader sr = new StringReader(racelineasset.text);

        string txtLine = sr.ReadLine();

        char[] delim = { ';' };
        int i = 0;
        RaceLine NewNode = new RaceLine();
        // ReadLine returns null at the end of the text, and default(string) is null, so every line
        // is read.
        while (txtLine != default(string))
        {
            // Field 0 is world x and field 2 is world z; field 1 is skipped. A field 3 of exactly
            // "Yes" marks a checkpoint, whose list index i is stored.
            NewNode.Position.x = float.Parse(txtLine.Split(delim)[0], CultureInfo.InvariantCulture);
            NewNode.Position.y = float.Parse(txtLine.Split(delim)[2], CultureInfo.InvariantCulture);
            NewNode.CheckPoint = false;
            if (txtLine.Split(delim)[3] == "Yes")
            {
                // checkpoint found !
                NewNode.CheckPoint = true;
                m_CheckPointId.Add(i);
            }
            m_Ribbon.Add(NewNode);
            i++;
            txtLine = sr.ReadLine();
        }
    }

    public void ResetCar(CMR2Car car, int catseye_id)
    {
        // On this one track, ids 471 to 475 are moved back to 470.
        if (catseye_id > 470 && catseye_id < 476 && GameManager.GetGlobalTrackId() == TrackManager.track_type.TRACK_FRA_01)
        {
            catseye_id = 470;
        }

        Vector3 catsPosition = Vector3.zero;
        catsPosition.x = GetCatseyes(catseye_id).Position.x;
        catsPosition.z = GetCatseyes(catseye_id).Position.y;
        // Starts 250 below the node and casts 500 up to find the first Track or Ornaments surface
        // above, then sits 0.1 under it so the downward cast below can hit that surface.
        catsPosition.y = -250.0f;

        int layerMask = 1 << LayerMask.NameToLayer("Track") | 1 << LayerMask.NameToLayer("Ornaments");
        RaycastHit ray;
        bool foundTracksOrnaments = false;
        if (Physics.Raycast(catsPosition, Vector3.up, out ray, 500.0f, layerMask))
        {
            catsPosition = ray.point;
            catsPosition.y -= 0.1f;
            foundTracksOrnaments = true;
        }
        else
        {
            catsPosition.y = 250.0f;
        }

        layerMask = 1 << LayerMask.NameToLayer("Track");
        if (Physics.Raycast(catsPosition, Vector3.down, out ray, 500.0f, layerMask))
        {
            catsPosition = ray.point;
            catsPosition.y += 0.5f;
            // When the upward cast found nothing, the code casts again from 0.5 below the first
            // hit, so a lower Track surface under it is preferred.
            if (!foundTracksOrnaments)
            {
                Vector3 casterpoint = catsPosition;
                casterpoint.y -= 1;
                if (Physics.Raycast(casterpoint, Vector3.down, out ray, 500.0f, layerMask))
                {
                    catsPosition = ray.point;
                    catsPosition.y += 0.5f;
                }
            }
        }
        else
        {
            // Fallback: cast down from 250 above.
            catsPosition.y = 250;
            layerMask = 1 << LayerMask.NameToLayer("Track");
            if (Physics.Raycast(catsPosition, Vector3.down, out ray, 500.0f, layerMask))
            {
                catsPosition = ray.point;
                catsPosition.y += 0.5f;
            }
        }

        Vector3 nextTargetPoint;
        nextTargetPoint.x = GetCatseyes(catseye_id + 1).Position.x;
        // Giving the look point the car's own height keeps the rotation level; catseye_id + 1 must
        // be a valid node.
        nextTargetPoint.y = catsPosition.y;
        nextTargetPoint.z = GetCatseyes(catseye_id + 1).Position.y;
        Vector3 dir = nextTargetPoint - catsPosition;
        Quaternion rotation = Quaternion.LookRotation(dir);

        car.ResetCar(catsPosition, rotation);
        // Only the current index changes; m_LastCatsEye and the checkpoint count are left as they
        // are.
        this.SetCurrentCatsEyesID(catseye_id);

    }

    public bool SkipCarToNextCheckpoint(CMR2Car car)
    {
        // The count is incremented before the lookup, so the car goes to the next checkpoint. Past
        // the last checkpoint, the count stays raised and false is returned.
        m_nCurrentCheckPoint++;
        if (m_nCurrentCheckPoint < m_CheckPointId.Count)
        {
            int catsid = m_CheckPointId[m_nCurrentCheckPoint];

            ResetCar(car, catsid);

            return true;
        }

        return false;
    }

    public Transform GetTarget()
    {
        return m_Target;
    }

    public bool IsWrongWay()
    {
        return m_IsWrongWay;
    }

    public bool IsTargetTrackFinish()
    {
        // The finish is reached at or beyond the index of the last checkpoint.
        return m_CurrentCatsEye >= m_CheckPointId[m_CheckPointId.Count - 1];
    }

    public void SetCurrentCatsEyesID(int id)
    {
        m_CurrentCatsEye = id;
    }
    public RaceLine GetCatseyes(int id)
    {
        return m_Ribbon[id];
    }

    public int GetCatsEyesCount()
    {
        return m_Ribbon.Count;
    }

    public int GetCurrentCheckPoint()
    {
        return m_nCurrentCheckPoint;
    }

    public int GetCheckPointID(int CheckPointNum)
    {
        return m_CheckPointId[CheckPointNum];
    }

    public int GetCheckPointCount()
    {
        // Returns one less than the number of checkpoints, which is the index of the last
        // checkpoint: five checkpoints give 4.
        return m_CheckPointId.Count - 1;
    }

    public int GetCurrentCatsEyeID()
    {
        return m_CurrentCatsEye;
    }

    public int GetLastCatsEyeID()
    {
        return m_LastCatsEye;
    }

    public int GetStartPositionCatseye()
    {
        return m_StartPosCatsEye;
    }
}
