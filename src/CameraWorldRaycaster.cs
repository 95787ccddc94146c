/*
 * Recomputes the world-space rectangle the attached camera shows on each physics step and stores
 * it in static fields. Any code can then test cell visibility without a camera reference, and the
 * size thresholds scale with the view width.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraWorldRaycaster : MonoBehaviour
{
	private static float minx, maxx, miny, maxy;
    private static float minDeformationRadius = 1f;
    private static float minNickVisibleRadius = 1f;
    private static float minMassVisibleRadius = 1f;

	private Camera cam;

	public static bool IsDeformationVisible(CellController cell)
	{
		// Cells below the size threshold skip deformation even when they are on screen.
		if (cell.GetRadius() < CameraWorldRaycaster.minDeformationRadius)
		{
			return false;
		}
		return IsVisible(cell.transform.position.x, cell.transform.position.y, cell.GetRadius());
	}

	public static bool IsNickVisible(CellController cell)
	{
		return cell.GetRadius() > CameraWorldRaycaster.minNickVisibleRadius;
	}

    public static bool IsMassVisible(CellController cell)
    {
        return cell.GetRadius() > CameraWorldRaycaster.minMassVisibleRadius;
    }

	public static bool IsVisible(CellController cell)
	{
		return IsVisible (cell.transform.position.x, cell.transform.position.y, cell.GetRadius ());
	}

	public static bool IsVisible(float x, float y, float radius)
	{
		// Tests whether the circle's bounding box overlaps the view rectangle; before the first
		// FixedUpdate all bounds are zero.
		return x + radius > minx && x - radius < maxx && y + radius > miny && y - radius < maxy;
	}    

	void Start()
	{
	    this.cam = this.GetComponent<Camera>();
	}
	
	void FixedUpdate()
	{
        var min = cam.ScreenToWorldPoint(Vector3.zero);
        var max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        
        minx = min.x;
        maxx = max.x;
        miny = min.y;
        maxy = max.y;

        // The thresholds follow zoom: a view 50 units wide gives deformation 0.5, nick 0.25 and
        // mass 0.5.
        minDeformationRadius = (maxx - minx) / 100;
        minNickVisibleRadius = minDeformationRadius / 2;
        minMassVisibleRadius = 2 * minNickVisibleRadius;
	}
}
