/*
 * Models one vertex of a wobbling outline. It eases between random targets near its Original point
 * and is also pulled along Original by an offset that eases toward a set value. Tick must be
 * called each frame to advance both motions. current then blends the offset with the Prev and Next
 * neighbours, which must both be linked before it is read.
 */
using UnityEngine;

using EaseType = VertMoveInfo.EaseType;

public class VertMoveInfo {
    public enum EaseType {
        easeInOutSine,
    }

    public VertMoveInfo Prev;
    public VertMoveInfo Next;
    public Vector3 Original;

    private Vector3 _from, _to, _current;
    public int index;

    private Vector3 _localVertPosition;
    public Vector3 localVertPosition { get {return _localVertPosition;} }

    /// <summary>
    /// Setting a target starts a new leg from the present position, with the timer reset to zero.
    /// </summary>
    public Vector3 to {
        get { return _to; }
        set {
            _to = value;
            _from = _current;
            _totalTime = 0f;
        }
    }

    public Vector3 current {
        get {
            // Averaging three offsets smooths dents across neighbours; an offset of 0.3 on this
            // vertex alone moves it back by 0.1 of Original.
            float offsetAmount = (Prev._offsetAmount + _offsetAmount + Next._offsetAmount) / 3f;
            return _current - Original * offsetAmount;
        }
    }

    public float duration = 1f;
    private float _totalTime = 1f;

    public EaseType easeType;

    private float _offsetFrom;
    private float _offsetTo;
    private float _offsetAmount;
    private float _offsetDuration;

    public VertMoveInfo(int index, Vector3 target, float degrees = 0) {
        this.index = index;
        Original = _to = _from = _current = target.Rotate(degrees);
        duration = 1f;
        _totalTime = 1f;
        RefreshRandomMove();
    }

    public float percent { get { return _totalTime / duration; } }

    #region Tick

    public void Tick(float delta) {
        TickOffset(delta);
        TickRandomMovement(delta);
    }

    private void TickRandomMovement(float delta) {
        // Stops once a leg is complete; reaching exactly duration picks the next leg at once, so
        // movement never pauses. Only x and y are eased.
        if(delta < 0 || percent >= 1) return;

        _totalTime += delta;
        if(_totalTime > duration) _totalTime = duration;

        float p = percent;
        _current.x = easeInOutSine(_from.x, _to.x, p);
        _current.y = easeInOutSine(_from.y, _to.y, p);

        if(_totalTime == duration) {
            RefreshRandomMove();
        }
    }

    private void TickOffset(float delta) {
        const float t = Config.VERTEX_OFFSET_DURATION;
        if(_offsetDuration >= t) return;
        
        _offsetDuration += delta;
        float p = _offsetDuration / t;
        if (p > 1) {
            p = 1;
            _offsetAmount = _offsetTo;
        } else {
            _offsetAmount = easeInSine(_offsetFrom, _offsetTo, p);
        }
    }

    #endregion Tick

    #region Move

    private void RefreshRandomMove() {
        // One time in four the factor lies between 0.95 and 1, otherwise between 1 and 1.05. While
        // an offset is active, legs get shorter, 0.3 to 0.5 seconds.
        to = Original * Random.Range(Random.Range(0, 4) == 0 ? 0.95f : 1.05f, 1f);
        if(_offsetAmount == 0)
            duration = Random.Range(0.9f, 1.2f);
        else
            duration = Random.Range(0.3f, 0.5f);
    }

    public void SetOffset(float off, bool chooseMax = false) {
        if(off == _offsetTo) return;

        if(chooseMax == false || off > _offsetTo) {
            const float t = Config.VERTEX_OFFSET_DURATION;
            // The timer restarts only from rest or after a finished transition; mid-transition, a
            // new target keeps the elapsed time and eases from the present amount.
            if (_offsetAmount == 0 || _offsetDuration >= t) {
                _offsetDuration = 0f;
            }
            _offsetFrom = _offsetAmount;
            _offsetTo = off;
        }
    }

    public void SetScale(float scale) {
        _localVertPosition = scale * Original;
    }

    #endregion Move

    #region Ease

    private static float easeInOutSine(float start, float end, float value) {
        end -= start;
        return -end * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1) + start;
    }

    private static float easeInSine(float start, float end, float value) {
        end -= start;
        return -end * Mathf.Cos(value * (Mathf.PI * 0.5f)) + end + start;
    }

    #endregion Ease
}
