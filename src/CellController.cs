/*
 * Drives one pooled circular cell whose mass sets its size, so that π·radius² equals Mass. Each
 * physics step eases the visible radius, decays inertia, moves the velocity toward the server's
 * target and clamps the cell to the board. It then adds inertia and velocity into one motion
 * vector, pulled toward a locally extrapolated server position. With a Rigidbody2D that vector is
 * written as the body's velocity; without one, Update moves the transform itself using the vector
 * from the latest FixedUpdate. Init resets a reused object, and HideAndDestroy shrinks it and
 * hands it back to Spawner under its concrete type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CellController : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until Init assigns the object id.
    /// </summary>
    public int ObjectId = -1;

    public MeshRenderer CellSprite;
    public int Mass;
    public CircleCollider2D _collider;
    protected Rigidbody2D _rigidBody;
    /// <summary>
    /// Neighbours that currently overlap, keyed by the other object's GameObject instance id.
    /// Trigger callbacks add them, RemoveNeighbour removes them and HideAndDestroy clears them.
    /// </summary>
    protected Dictionary<int, CellController> collideWith = new Dictionary<int, CellController>();
    protected Renderer _renderer;
    /// <summary>
    /// SetVelocity writes the target, and SmoothVelocity moves _velocity toward it at 100 units per
    /// second each second.
    /// </summary>
    private Vector2 _targetVelocity = Vector3.zero;
    private Vector2 _velocity = Vector3.zero;
    /// <summary>
    /// Inertia plus velocity, computed in FixedUpdate and read by Update when there is no
    /// rigidbody.
    /// </summary>
    private Vector2 inertiaAndVelocity;
    /// <summary>
    /// Server position, advanced locally by the motion vector; while both x and y are zero, no
    /// correction toward it is applied.
    /// </summary>
    private Vector3 _simulatedServerPos = Vector3.zero;
    /// <summary>
    /// Inertia fades linearly from _inertiaInitial to zero over _inertiaSlowDownTime seconds, timed
    /// by _inertiaTickedTime.
    /// </summary>
    private float _inertiaTickedTime;
    private float _inertiaSlowDownTime = 1f;
    private Vector2 _inertia = Vector2.zero;
    private Vector2 _inertiaInitial = Vector2.zero;
    
    //radius stuff
    protected float _radiusCurrent;
    /// <summary>
    /// _radius is the size implied by Mass; _radiusCurrent is the size shown, eased toward it while
    /// _radiusLerp is set.
    /// </summary>
    protected float _radius;
    protected float _radiusSqr;
    protected bool _radiusLerp;

    public bool isDestroying = false;
    protected bool _visible;
    /// <summary>
    /// Cached so ResortRenderOrder can skip writes when the order has not changed.
    /// </summary>
    protected int currentSortingOrder = 0;
    #region helpers
    
    
    public float GetRadius()
    {
        return _radius;
    }
    
    public float GetRadiusSqr()
    {
        return _radiusSqr;
    }

    public int GetMass()
    {
        return Mass;
    }

    /// <summary>
    /// A zero vector is ignored, so it cannot cancel running inertia; any other value restarts the
    /// decay at full strength.
    /// </summary>
    public void SetInertia(Vector2 value)
    {
        if (value == Vector2.zero)
            return;
        _inertia = _inertiaInitial = value;
        _inertiaTickedTime = 0;
    }

    public Vector3 SimulatedServerPos
    {
        get
        {
            return _simulatedServerPos;
        }
    }
    #endregion
    /// <summary>
    /// Only the target is set; _velocity reaches it gradually in SmoothVelocity.
    /// </summary>
    public void SetVelocity(Vector2 value, float serverPositionX, float serverPositionY)
    {
        _simulatedServerPos.x = serverPositionX;
        _simulatedServerPos.y = serverPositionY;
        _targetVelocity = value;
    }

    public virtual void Stop()
    {
        _inertia = _inertiaInitial = Vector2.zero;
        _velocity = _targetVelocity = Vector2.zero;
    }

    /// <summary>
    /// Goes through AddMass with the difference so the radius and subclass updates run, e.g. Mass
    /// 100 with SetMass(150) calls AddMass(50).
    /// </summary>
    public void SetMass(int mass)
    {
        AddMass(mass - Mass);
    }

    /// <summary>
    /// The radius comes from area, e.g. Mass 314 gives _radiusSqr ≈ 99.95 and _radius ≈ 10. Setting
    /// _radiusLerp makes HandleRadius ease the visible size rather than jump.
    /// </summary>
    public virtual void AddMass(int mass)
    {
        Mass += mass;
        _radiusSqr = Mass / Mathf.PI;
        _radius = Mathf.Sqrt(_radiusSqr);
        _radiusLerp = true;
    }

    /// <summary>
    /// Editor-time preview that sizes the sprite to the diameter and the collider to the radius for
    /// the current Mass.
    /// </summary>
    private void OnValidate()
    {
        _radius = Mathf.Sqrt(Mass / Mathf.PI);
        CellSprite.transform.localScale = Vector3.one * 2 * _radius;
        _collider = GetComponent<CircleCollider2D>();
        if (_collider != null)
            _collider.radius = _radius;
    }


    #region unity methods
    public virtual void ResortRenderOrder(int order)
    {
        if (currentSortingOrder == order)
            return;
        _renderer.sortingOrder = order;
        currentSortingOrder = order;
    }
    /// <summary>
    /// _rigidBody may stay null, and that choice decides whether Update or FixedUpdate moves the
    /// cell.
    /// </summary>
    protected virtual void Awake()
    {
        _rigidBody = GetComponent<Rigidbody2D>();
        _renderer = CellSprite.GetComponent<Renderer>();
    }
    public virtual void SetVisible(bool vis)
    {
        _visible = vis;
    }

    public bool IsVisible()
    {
        return _visible;
    }

    void Start()
    {
    }

    
    /// <summary>
    /// Resets all motion and destroy state for an object taken from the pool. _radiusCurrent is set
    /// equal to _radius, so the first HandleRadius pass sees a ratio of 1, applies the scale once
    /// and clears _radiusLerp.
    /// </summary>
    public virtual void Init(int objId, int mass)
    {
        ObjectId = objId;
        Mass = mass;
        _radiusLerp = true;
        _inertia = _inertiaInitial = Vector2.zero;
        _velocity = _targetVelocity = Vector2.zero;
        _simulatedServerPos = Vector2.zero;
        isDestroying = false;

        _radiusSqr = Mass / Mathf.PI;
        _radius = _radiusCurrent = Mathf.Sqrt(_radiusSqr);
        // In low-physics mode only the reference is dropped, not the component, so later radius
        // and enable or disable updates skip the collider.
        if (SettingsManager.lowPhysics)
            _collider = null;
        else
            if (_collider != null)
            {
                _collider.radius = _radius;
                _collider.enabled = true;
            }

        CellSprite.transform.localScale = Vector3.one * 2 * _radius;
        ResortRenderOrder(0);
    }

    #region destroy
    public void HideAndDestroy()
    {
        HideAndDestroy(false);
    }

    /// <summary>
    /// The isDestroying guard makes repeated calls do nothing. Clearing neighbours and disabling
    /// the collider stop further overlap handling during the shrink; fast returns the object to the
    /// pool at once.
    /// </summary>
    public void HideAndDestroy(bool fast)
    {
        if (isDestroying)
            return;
        isDestroying = true;
        collideWith.Clear();
        if (_collider != null)
            _collider.enabled = false;
        if (fast)
            OnComplete();
        else
            StartCoroutine(Scale());
    }

    /// <summary>
    /// Shrinks the sprite linearly over 0.4 seconds, e.g. after 0.1 s the scale is 0.75 of the
    /// original, and then returns the object to the pool.
    /// </summary>
    IEnumerator Scale()
    {

        float time = 0.4f;
        Vector3 origscale = CellSprite.transform.localScale;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            time -= Time.deltaTime;
            float percent = Mathf.Clamp01((time / 0.4f));
            CellSprite.transform.localScale = origscale * percent;

        }
        OnComplete();
    }

    /// <summary>
    /// PlayerController, VirusController and MassController go back to their own pool type; an
    /// object of any other type is left as it is.
    /// </summary>
    public void OnComplete()
    {
        if (this is PlayerController)
            Spawner.Return(Spawner.Type.Cell, gameObject);
        else if (this is VirusController)
            Spawner.Return(Spawner.Type.Virus, gameObject);
        else if (this is MassController)
            Spawner.Return(Spawner.Type.Mass, gameObject);
    }
    #endregion
    #region update
    /// <summary>
    /// Runs only without a rigidbody. Each frame the cell moves by the motion vector and then
    /// closes deltaTime×2 of the gap to the server position, about 3.3% per frame at 60 fps.
    /// </summary>
    protected virtual void Update()
    {
        if (_rigidBody == null)
        {
            float deltaTime = Time.deltaTime;
            Vector3 newPos = transform.position;
            newPos.x += inertiaAndVelocity.x * deltaTime;
            newPos.y += inertiaAndVelocity.y * deltaTime;


            if (_simulatedServerPos.x != 0 || _simulatedServerPos.y != 0)
            {
                _simulatedServerPos.x += inertiaAndVelocity.x * deltaTime;
                _simulatedServerPos.y += inertiaAndVelocity.y * deltaTime;
                
                newPos = Vector3.Lerp(newPos, _simulatedServerPos, deltaTime * 2);


            }

            transform.position = newPos;
        }
    }



    /// <summary>
    /// Linear fade, e.g. an initial inertia of (10,0) with a 1 s slowdown is (7.5,0) after 0.25 s
    /// and zero once 1 s has passed.
    /// </summary>
    void SlowDownInertia(float deltaTime)
    {
        if (_inertiaInitial == Vector2.zero)
            return;
        _inertiaTickedTime+= deltaTime;
        float percent = _inertiaTickedTime/_inertiaSlowDownTime;
        if (percent >= 1)
        {
            _inertiaInitial = _inertia = Vector2.zero;
            return;
        }
        _inertia.x = _inertiaInitial.x * (1 - percent);
        _inertia.y = _inertiaInitial.y * (1 - percent);
    }

    /// <summary>
    /// Moves at most 100×deltaTime per step, e.g. with a 0.02 s step the velocity goes from (0,0)
    /// to (2,0) toward a target of (10,0). When the distance is 0, dx and dy come out as NaN but go
    /// unused, because the snap branch is taken.
    /// </summary>
    void SmoothVelocity(float deltaTime)
    {
        float speed = 100f;
        float distance = Vector2.Distance(_velocity, _targetVelocity);
        float dx = (_targetVelocity.x - _velocity.x) / distance;
        float dy = (_targetVelocity.y - _velocity.y) / distance;
        speed *= deltaTime;

        if (speed > distance)
            _velocity = _targetVelocity;
        else
        {
            _velocity.x += speed * dx;
            _velocity.y += speed * dy;
        }
    }
    protected bool stopped = false;
    /// <summary>
    /// Order matters: the radius is eased first, the inertia and velocity are updated next, bounds
    /// are clamped against those values, and only then is the combined vector built.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (!isDestroying)
        {
            HandleRadius();
        }
        float deltaTime = Time.fixedDeltaTime;
        SlowDownInertia(deltaTime);
        SmoothVelocity(deltaTime);
        // Both parts are zero only when the cell neither drifts nor moves, so the bounds check is
        // skipped.
        stopped = _inertia == Vector2.zero && _velocity == Vector2.zero;
        if (!stopped)
        {
            CheckFieldBounds();
        }
        inertiaAndVelocity = _inertia + _velocity;
        #region rigidbody
        if (_rigidBody != null)
        {
            #region movement
            Vector3 newPos = transform.position;



            // With a rigidbody the transform is not set. Instead 1.3 times the gap between the
            // lerped point and the server position is added to the velocity, e.g. a server
            // position 1 unit ahead with a 0.02 s step adds about 1.25 in that direction.
            if (_simulatedServerPos.x != 0 || _simulatedServerPos.y != 0)
            {
                _simulatedServerPos.x += inertiaAndVelocity.x * deltaTime;
                _simulatedServerPos.y += inertiaAndVelocity.y * deltaTime;
                newPos = Vector3.Lerp(newPos, _simulatedServerPos, deltaTime * 2);
                inertiaAndVelocity.x -= (newPos.x - _simulatedServerPos.x) * 1.3f;
                inertiaAndVelocity.y -= (newPos.y - _simulatedServerPos.y) * 1.3f;
            }
            #endregion
            
              _rigidBody.velocity = inertiaAndVelocity;
        }
        #endregion
    }

    /// <summary>
    /// Keeps the cell's edge inside a square board of side boardSize centred on the origin, and
    /// zeroes only the velocity, target and inertia parts that point outward. The position itself
    /// is written only when there is no rigidbody.
    /// </summary>
    void CheckFieldBounds()
    {
        bool velocityChange = false;
        Vector3 newPos = transform.position;
        if (newPos.x < -GameBoard.boardSize / 2 + _radius)
        {
            newPos.x = -GameBoard.boardSize / 2 + _radius;
            if (_velocity.x < 0)
                _velocity.x = 0;
            if (_targetVelocity.x < 0)
                _targetVelocity.x = 0;
            if (_inertia.x < 0)
                _inertia.x = _inertiaInitial.x = 0;
            velocityChange = true;
        }
        else if (newPos.x > GameBoard.boardSize / 2 - _radius)
        {
            newPos.x = GameBoard.boardSize / 2 - _radius;
            if (_velocity.x > 0)
                _velocity.x = 0;
            if (_targetVelocity.x > 0)
                _targetVelocity.x = 0;
            if (_inertia.x > 0)
                _inertia.x = _inertiaInitial.x = 0;
            velocityChange = true;
        }
        if (newPos.y < -GameBoard.boardSize / 2 + _radius)
        {
            newPos.y = -GameBoard.boardSize / 2 + _radius;
            if (_velocity.y < 0)
                _velocity.y = 0;
            if (_targetVelocity.y < 0)
                _targetVelocity.y = 0;
            if (_inertia.y < 0)
                _inertia.y = _inertiaInitial.y = 0;
            velocityChange = true;
        }
        else if (newPos.y > GameBoard.boardSize / 2 - _radius)
        {
            newPos.y = GameBoard.boardSize / 2 - _radius;
            if (_velocity.y > 0)
                _velocity.y = 0;
            if (_targetVelocity.y > 0)
                _targetVelocity.y = 0;
            if (_inertia.y > 0)
                _inertia.y = _inertiaInitial.y = 0;
            velocityChange = true;
        }
        if (velocityChange && !_rigidBody)
            transform.position = newPos;
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed step, so with 0.02 s a radius going
    /// from 10 toward 20 becomes 11. It snaps once within 1% of the target.
    /// </summary>
    void HandleRadius()
    {
        if (_radiusLerp)
        {
            _radiusCurrent = Mathf.Lerp(_radiusCurrent, _radius, Time.deltaTime * 5);
            if (_radiusCurrent / _radius > 0.99f && _radiusCurrent / _radius < 1.01f)
            {
                _radiusCurrent = _radius;
                _radiusLerp = false;
            }
            HandleScaleChange();
        }
    }

    /// <summary>
    /// The sprite is drawn 3% larger than the diameter, while the collider uses the exact current
    /// radius.
    /// </summary>
    protected virtual void HandleScaleChange()
    {
        CellSprite.transform.localScale = Vector3.one * _radiusCurrent * 2 * 1.03f;
        if (_collider != null)
            _collider.radius =_radiusCurrent;
    }
    #endregion

    /// <summary>
    /// Uses the same instance-id key that the trigger callbacks store.
    /// </summary>
    public void RemoveNeighbour(CellController pc)
    {
        if (collideWith.ContainsKey(pc.gameObject.GetInstanceID()))
            collideWith.Remove(pc.gameObject.GetInstanceID());

    }
    #region material
    public void SetMaterial(Material mat)
    {
        CellSprite.material = mat;
    }
    public Material GetMaterial()
    {
        return CellSprite.material;
    }
    #endregion


    #endregion
}
