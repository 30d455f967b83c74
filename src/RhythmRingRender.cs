/*
 * Draws an arc or full ring on a LineRenderer from points spaced 10 degrees apart. In world space
 * the points lie on the horizontal plane around the object's position; in local space they lie on
 * the local XY plane. Awake applies the line width and lifts the object to the fixed height.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class RhythmRingRender : MonoBehaviour
{
    private LineRenderer render;
    private int unitDegree = 10;
    public  float lineWidth = 0.2f;   
    private int startDegree;
    private int endDegree;
    private float ringRadius;
    public float height = 0.01f;
    void Awake()
    {
        render = GetComponent<LineRenderer>();
        render.widthMultiplier = lineWidth;
        this.transform.position = new Vector3(transform.position.x, height, transform.position.z);
    }

    public Color color
    {
        set { render.startColor = render.endColor = value; }
        get { return render.startColor; }
    }

    public bool loop
    {
        set { render.loop = value; }
        get { return render.loop; }
    }

    void OnDestory()
    {
        if (render)
        {
            Destroy(render);
        }
    }
    /// <summary>
    /// draw the ring
    /// </summary>
    /// <param name="start">start degree</param>
    /// <param name="end">end degree</param>
    /// <param name="radius">radius</param>
    public void Render(int start, int end, float radius)
    {
        if (radius == 0) return;

        startDegree = start < end ? start : end;
        endDegree = start < end ? end : start;
        // Spans between 180 and 360 degrees are swapped for the shorter way round: start 0, end
        // 270 becomes 360 to 270, a 90 degree arc drawn from 270.
        if(Mathf.Abs(endDegree -startDegree) >180 && Mathf.Abs(endDegree -startDegree) < 360)
        {
            startDegree += 360;
        }
        ringRadius = Mathf.Abs(radius);

        float totalDegreeRange = Mathf.Abs(endDegree - startDegree );
        // A 90 degree arc gives 9 steps and 10 points. A span that is a multiple of 360, including
        // 0, counts as full: the loop closes the line and no extra end point is added.
        int totalUnitAmount = Mathf.RoundToInt(totalDegreeRange / unitDegree);
        int beginStart = startDegree < endDegree ? startDegree : endDegree;
        bool isFull = (totalDegreeRange % 360) == 0;
        if(isFull)
            loop = true;
        // An open arc with loop already on gets the origin added at both ends, drawing a wedge; a
        // 90 degree wedge uses 12 positions.
        int routeCenter = isFull || (!loop) ? 0 : 1;// extra center route point

        Vector3 originPos = render.useWorldSpace ? this.transform.position : Vector3.zero;
        int pointAmount = isFull ? totalUnitAmount : totalUnitAmount + 1;
        int count = routeCenter==0 ? pointAmount : pointAmount+2;
        render.positionCount = count;

        if (routeCenter!= 0) {
            render.SetPosition(0, originPos);
        }

        for(int i=0;i< pointAmount;++i)
        {
            // The signed radius is used here, so a negative radius mirrors the points through the
            // origin.
            float radian = (beginStart + i* unitDegree) * Mathf.Deg2Rad;
            Vector3 pos = render.useWorldSpace ?
                new Vector3(Mathf.Cos(radian) * radius, 0, Mathf.Sin(radian) * radius) + originPos :
                new Vector3(Mathf.Cos(radian) * radius, Mathf.Sin(radian) * radius, 0);

            render.SetPosition(routeCenter + i, pos);
        }

        if (routeCenter !=0)
        {
            render.SetPosition(routeCenter + pointAmount, originPos);
        }
    }
}
