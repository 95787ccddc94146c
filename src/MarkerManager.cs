/*
 * Points edge-of-screen markers at online teammates that GameBoard reports as not visible. Start
 * builds the canvas edges from the root canvas rect, and Refresh creates one hidden marker per
 * qualifying friend. FixedUpdate projects each friend's mass center from world to screen to canvas
 * space, moves the marker to where the ray from the canvas centre crosses the border, and turns it
 * to face that way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MarkerManager : MonoBehaviour {

	public Image friendMarkerPrefab;
	public static MarkerManager instance;
	public Camera BattleCamera;
    public Camera UICamera;

	private const int TOP = 0;
	private const int RIGHT = 1;
	private const int BOTTOM = 2;
	private const int LEFT = 3;

	public Dictionary<int, Image> markers = new Dictionary<int, Image>();
    /// <summary>
    /// One canvas edge per index as start and end points, in canvas-local coordinates with the
    /// origin at the centre.
    /// </summary>
    private KeyValuePair<Vector2, Vector2>[] borders = new KeyValuePair<Vector2, Vector2>[4];
    private RectTransform canvasRoot;

    // Use this for initialization
	void Start ()
	{
		instance = this;
	    this.canvasRoot = transform.root.GetComponent<RectTransform>();
        var height = canvasRoot.rect.height;
        var width = canvasRoot.rect.width;
        borders[TOP] = new KeyValuePair<Vector2, Vector2>(new Vector2(width / 2, height / 2), new Vector2(-width / 2, height / 2));
        borders[LEFT] = new KeyValuePair<Vector2, Vector2>(new Vector2(-width / 2, height / 2), new Vector2(-width / 2, -height / 2));
        borders[BOTTOM] = new KeyValuePair<Vector2, Vector2>(new Vector2(-width / 2, -height / 2), new Vector2(width / 2, -height / 2));
        borders[RIGHT] = new KeyValuePair<Vector2, Vector2>(new Vector2(width / 2, -height / 2), new Vector2(width / 2, height / 2));
    }

	public void Refresh()
	{
		// Clearing first keeps markers.Add from throwing on a friend id that already has a marker.
		Stop();

		foreach(var friend in FriendsHolder.friends.Values)
		{
			if(!GameBoard.instance.IsOnline(friend.friendId) || !GameBoard.instance.TeamMate(friend.friendId))
				continue;

			var marker = Instantiate(friendMarkerPrefab);
			marker.transform.SetParent(transform);
			marker.transform.localScale = Vector3.one;
			marker.transform.localPosition = Vector3.zero;
			marker.rectTransform.anchoredPosition = 
				new Vector2(100, 100);

			markers.Add(friend.friendId, marker);
			// Markers start hidden; FixedUpdate shows one once its friend is off-screen with a
			// known position.
			marker.gameObject.SetActive(false);
		}
	}

	public void Stop()
	{
		foreach(Image image in markers.Values)
		{
			Destroy(image.gameObject);
		}
		markers.Clear();
	}
	
	private void FixedUpdate()
	{
		foreach(int key in markers.Keys){
			if(GameBoard.instance.IsVisible(key)){
				if(markers[key].gameObject.activeSelf){
					markers[key].gameObject.SetActive(false);
				}
				continue;
			}
			
			Vector3 position = GameBoard.instance.MassCenter(key);

			// A zero mass center counts as no position, so the marker keeps its current visibility
			// and place.
			if(position == Vector3.zero)
				continue;

			if(!markers[key].gameObject.activeSelf){
				markers[key].gameObject.SetActive(true);
			}

		    Vector2 screenPoint = BattleCamera.WorldToScreenPoint(position);
            Vector2 canvasPoint = ConvertScreenToRect(screenPoint);
            var point = FindBorderIntersect(canvasPoint);
            markers[key].rectTransform.anchoredPosition = point;


            // Vector2.Angle is unsigned (0 to 180), so the sign comes from x: at (400, 0) the
            // marker turns +90 degrees, at (-400, 0) it turns -90, and in both cases its local
            // down axis swings toward the point.
            float angle =  Vector2.Angle(point, Vector2.down);
			if(point.x < 0)
				angle = -angle;
				
			markers[key].transform.localRotation = Quaternion.Euler(0,0,angle);
		}
	}

    /// <summary>
    /// Returns where the ray from the canvas centre through point meets the border. The left or
    /// right edge is chosen by the sign of x, the top or bottom by the sign of y, and the hit
    /// nearer the centre wins: on an 800x600 canvas, (400, 100) hits the right edge at (400, 100)
    /// and the top edge at (1200, 300), so (400, 100) is returned.
    /// </summary>
    private Vector2 FindBorderIntersect(Vector2 point)
    {
        Vector2 intersection = Vector2.zero;
        if (point.x > 0)
        {
            Vector2 intr = LineIntersectionPoint(point, borders[RIGHT].Key, borders[RIGHT].Value);
            if (intr != Vector2.zero)
            {
                intersection = intr;
            }
        }
        else
        {
            Vector2 intr = LineIntersectionPoint(point, borders[LEFT].Key, borders[LEFT].Value);
            if (intr != Vector2.zero)
            {
                intersection = intr;
            }
        }

        if (point.y > 0)
        {
            Vector2 intr = LineIntersectionPoint(point, borders[TOP].Key, borders[TOP].Value);
            if (intr != Vector2.zero && intersection.sqrMagnitude > intr.sqrMagnitude)
            {
                intersection = intr;
            }
        }
        else
        {
            Vector2 intr = LineIntersectionPoint(point, borders[BOTTOM].Key, borders[BOTTOM].Value);
            if (intr != Vector2.zero && intersection.sqrMagnitude > intr.sqrMagnitude)
            {
                intersection = intr;
            }
        }
        return intersection;
    }

	/// <summary>
	/// Intersects the line through the origin and playerPoint (py*x - px*y = 0) with the infinite
	/// line through the edge ends by Cramer's rule, returning Vector2.zero when they are parallel;
	/// the hit may lie past the edge ends.
	/// </summary>
	private Vector2 LineIntersectionPoint(Vector2 playerPoint, Vector2 borderStart, Vector2 borderEnd)
	{
	    var A1 = playerPoint.y;
	    var B1 = -playerPoint.x;
        var C1 = 0;
	    var A2 = borderEnd.y - borderStart.y;
	    var B2 = -borderStart.x + borderEnd.x;
	    var C2 = A2*borderStart.x + B2*borderStart.y;

	    float det = A1 * B2 - A2 * B1;

	    if (det == 0)
	    {
	        return Vector2.zero;
	    }

	    return new Vector2((B2 * C1 - B1 * C2)/det, (A1 * C2 - A2 * C1)/det);
	}

    public Vector2 ConvertScreenToRect(Vector2 pos)
    {
        Vector2 anchoredPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRoot, pos, UICamera, out anchoredPos);
        return anchoredPos;
    }
}
