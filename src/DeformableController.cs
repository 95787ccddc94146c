/*
 * Bends a cell's circular mesh inward where it overlaps neighbouring cells or board border boxes.
 * Trigger callbacks record overlapping circle colliders in collideWith and box colliders, with the
 * side they were classified as, in _collideBorder and its array cache. Update runs
 * HandleDeformation once every Config.DEFORMATION_CALCULATION_DELAY seconds while the cell is
 * visible. Each pass prunes neighbours that are destroying, advances each rim vertex's animation,
 * sets offsets from overlap depth and writes the vertices back to the mesh. In low-physics mode
 * Awake builds no vertex data, so HandleDeformation returns at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeformableController : CellController
{

    /// <summary>
    /// A second circle collider, found among the children, that follows the visible radius.
    /// </summary>
    private CircleCollider2D _borderCollider;
    private MeshFilter _meshFilter;
    private List<Vector3> _vertsCurrent = new List<Vector3>();
    /// <summary>
    /// One entry per rim vertex, linked into a ring through Prev and Next.
    /// </summary>
    private VertMoveInfo[] _vertsMoveInfo;
    private float _deformationTimeout = 0;
    protected Dictionary<Collider2D, BorderSide> _collideBorder = new Dictionary<Collider2D, BorderSide>();
    /// <summary>
    /// Array copy of the _collideBorder keys so the per-vertex loop iterates without an enumerator;
    /// it is rebuilt whenever a border is added or removed.
    /// </summary>
    protected Collider2D[] _colliderBorderCache = new Collider2D[0];
    public enum BorderSide { Left, Right, Top, Bottom }
    protected bool deformationVisible = true;
    private int collideWithCount = 0;
    /// <summary>
    /// Reused buffer for keys to drop, since a Dictionary cannot be changed while it is being
    /// enumerated.
    /// </summary>
    private List<int> toRemoveFromCollideWith = new List<int>();
    protected override void Awake()
    {
        base.Awake();
        _meshFilter = CellSprite.GetComponent<MeshFilter>();
        if (!SettingsManager.lowPhysics)
        {
            // Inactive children are included; every circle collider other than _collider becomes
            // the border collider, so if there are several the last one wins.
            CircleCollider2D[] colliders = GetComponentsInChildren<CircleCollider2D>(true);
            for (int i = 0; i < colliders.Length; i++)
                if (colliders[i] != _collider)
                {
                    _borderCollider = colliders[i];
                    _borderCollider.enabled = true;
                }
            #region vert moveinfo
            // Mirrors the full vertex array, index for index, so the centre vertex keeps its place
            // even though it is never animated.
            _vertsCurrent.AddRange(_meshFilter.mesh.vertices);
            VertMoveInfo prev = null;
            VertMoveInfo current = null;
            // Sized for all vertices but one, matching the single vertex within 0.05 of the centre
            // that the loop skips.
            _vertsMoveInfo = new VertMoveInfo[_meshFilter.mesh.vertices.Length - 1];
            int index = 0;
            for (int i = 0; i < _meshFilter.mesh.vertices.Length; i++)
            {
                Vector3 vert = _meshFilter.mesh.vertices[i];
                if (Mathf.Abs(vert.x) < 0.05f && Mathf.Abs(vert.y) < 0.05f)
                    continue;
                current = new VertMoveInfo(i, vert, 0);
                _vertsMoveInfo[index++] = current;
                // Links each rim vertex to the previous one in mesh order.
                if (prev != null)
                {
                    prev.Next = current;
                    current.Prev = prev;
                }
                prev = current;
            }
            // Closes the chain into a ring by joining the last rim vertex to the first.
            _vertsMoveInfo[0].Prev = current;
            current.Next = _vertsMoveInfo[0];
            #endregion
        }
    }
    /// <summary>
    /// step is the fixed delay between passes, not the time actually elapsed.
    /// </summary>
    void HandleDeformation(float step)
    {
        if (_vertsMoveInfo == null)
            return;

        //remove destoried collide controllers

        collideWithCount = collideWith.Count;
        if (collideWith.Count > 0)
        {
            int i = 0;
            foreach (var item in collideWith)
            {
                // Entries whose stored controller is null or is being destroyed are marked for
                // removal.
                if (!ReferenceEquals(collideWith[item.Key], null))
                    if (!collideWith[item.Key].isDestroying) // ok
                        continue;

                //remove as well
                toRemoveFromCollideWith.Add(item.Key);
            }
            if (toRemoveFromCollideWith.Count > 0)
            {
                for (i = 0; i < toRemoveFromCollideWith.Count; i++)
                    collideWith.Remove(toRemoveFromCollideWith[i]);
                toRemoveFromCollideWith.Clear();
            }
        }
        // Pruning happens before this check, so neighbours are cleaned up even while the
        // deformation is off-screen.
        deformationVisible = CameraWorldRaycaster.IsDeformationVisible(this);
        if (!deformationVisible)
            return;
        int j = 0;
        for (; j < _vertsMoveInfo.Length; j++)
        {
            VertMoveInfo vert = _vertsMoveInfo[j];
            #region scale check
            // The scale is the full diameter and is pushed to every vertex on each pass.
            float scale = _radius * 2;
            vert.SetScale(scale);
            #endregion
            //animate
            vert.Tick(step);
            _vertsCurrent[vert.index] = vert.current;
            // The offset is reset to zero before the overlap checks, so only overlaps that still
            // exist deform the rim.
            vert.SetOffset(0, false);


            if (collideWith.Count == 0 && _collideBorder.Count == 0)
                continue;
            // The vertex's world position is the cell position plus the stored local vertex
            // position.
            float currX = transform.position.x + vert.localVertPosition.x;
            float currY = transform.position.y + vert.localVertPosition.y;
            #region collideWith
            var neighbours = collideWith.GetEnumerator();
            while (neighbours.MoveNext())
            {
                CellController cell = neighbours.Current.Value;
                float tdx = cell.transform.position.x - currX;
                float tdy = cell.transform.position.y - currY;
                float distSqr = tdx * tdx + tdy * tdy;
                // Only vertices inside the neighbour's circle are pushed.
                if (distSqr < cell.GetRadiusSqr())
                {
                    #region smoothing
                    // Own radius over the mean radius; a larger cell gets a larger divisor and so
                    // a smaller dent.
                    float smooth = GetRadius() / ((GetRadius() + cell.GetRadius()) / 2);
                    #endregion          
                    float distance = GetRadius() + Mathf.Sqrt(distSqr);
                    // Example: both radii 10 and the vertex 8 from the neighbour's centre gives
                    // distance 18 and percent 0.1, so the effect is 0.1/1 = 0.1.
                    float percent = 1 - distance / (GetRadius() + cell.GetRadius());
                    // Past 0.15 the value is cut quadratically, e.g. 0.3 becomes 0.3 − (1.15² − 1)
                    // = −0.0225, so no offset is set.
                    if (percent > 0.15f)
                    {
                        float doubleoverstep = (percent - 0.15f) + 1;
                        doubleoverstep = doubleoverstep * doubleoverstep;
                        percent -= doubleoverstep - 1;
                    }
                    if (percent > 0)
                    {
                        float effect = percent / smooth;
                        vert.SetOffset(effect, true);
                    }
                }
            }
            #endregion
            #region collideBorder
            // Signed distance of the vertex past the border object's position on that side; the
            // offset is capped at 0.5, e.g. 2 units past with radius 10 gives 0.2.
            for (int i = 0; i < _colliderBorderCache.Length; i++)
            {
                Collider2D item = _colliderBorderCache[i];
                float oppositeBoardDistance = 0;
                switch (_collideBorder[item])
                {
                    case BorderSide.Left:
                        oppositeBoardDistance = item.transform.position.x - currX;
                        break;
                    case BorderSide.Right:
                        oppositeBoardDistance = currX - item.transform.position.x;
                        break;
                    case BorderSide.Bottom:
                        oppositeBoardDistance = item.transform.position.y - currY;
                        break;
                    case BorderSide.Top:
                        oppositeBoardDistance = currY - item.transform.position.y;
                        break;
                }
                if (oppositeBoardDistance > 0)
                    vert.SetOffset(Mathf.Min(0.5f, oppositeBoardDistance / GetRadius()), true);
            }
            #endregion
        }

        // All vertices are uploaded once per pass, after the loop.
        _meshFilter.mesh.SetVertices(_vertsCurrent);
    }

    /// <summary>
    /// Keeps the border collider the same size as the visible radius.
    /// </summary>
    protected override void HandleScaleChange()
    {
        base.HandleScaleChange();
        if (_borderCollider != null)
            _borderCollider.radius = _radiusCurrent;
    }

    /// <summary>
    /// Movement runs first through the base Update; the deformation pass is then throttled by its
    /// timeout.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        _deformationTimeout -= Time.deltaTime;
        if (_visible && _deformationTimeout <= 0)
        {
            HandleDeformation(Config.DEFORMATION_CALCULATION_DELAY);
            _deformationTimeout = Config.DEFORMATION_CALCULATION_DELAY;
        }
    }

    /// <summary>
    /// Food tagged objects are forwarded to ObjectEater only when this cell is a PlayerController.
    /// Other circle colliders become neighbours, and box colliders become borders.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Food")
        {
            if (this is PlayerController)
                ObjectEater.Instance.DoEatObject(this, col.GetComponent<Food>());
        }
        else
        {
            if (col is CircleCollider2D)
            {
                if (!collideWith.ContainsKey(col.gameObject.GetInstanceID()))
                    collideWith.Add(col.gameObject.GetInstanceID(), col.GetComponent<CellController>());
            }
            else if (col is BoxCollider2D)
            {
                if (!_collideBorder.ContainsKey(col))
                {
                    BorderSide bs = BorderSide.Bottom;
                    // The side comes from the box's position: x 0 with y above 0 is Top, x 0 with
                    // y below 0 is Bottom, x above 0 with y 0 is Right, and anything else is Left.
                    if (col.transform.position.x == 0 && col.transform.position.y > 0)
                        bs = BorderSide.Top;
                    else if (col.transform.position.x == 0 && col.transform.position.y < 0)
                        bs = BorderSide.Bottom;
                    else if (col.transform.position.x > 0 && col.transform.position.y == 0)
                        bs = BorderSide.Right;
                    else
                        bs = BorderSide.Left;
                    _collideBorder.Add(col, bs);
                    // Rebuilds the cache so HandleDeformation sees the new border.
                    _colliderBorderCache = new Collider2D[_collideBorder.Count];
                    _collideBorder.Keys.CopyTo(_colliderBorderCache, 0);
                }

            }
        }
    }
    private void OnTriggerExit2D(Collider2D col)
    {
        if (col is CircleCollider2D)
        {
            // Dictionary.Remove does nothing when the key is absent, so no ContainsKey check is
            // needed.
            collideWith.Remove(col.gameObject.GetInstanceID());
        }
        else if (col is BoxCollider2D)
        {
            _collideBorder.Remove(col);
            _colliderBorderCache = new Collider2D[_collideBorder.Count];
            // The copy is skipped when no borders remain.
            if (_colliderBorderCache.Length > 0)
                _collideBorder.Keys.CopyTo(_colliderBorderCache, 0);

        }
    }
}
