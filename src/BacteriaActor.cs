/*
 * Groups a player's cells and derives aggregate figures from them: total mass, a combined radius,
 * the largest single radius, an axis-aligned spread around a point and a mass-weighted centre.
 * RefreshRadius must be called to update the cached values that Mass, SumRadius and MaxRadius
 * return. Adding or removing cells changes only Count until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BacteriaActor
{
  private int _myMass;
  private float _sumRadius;
  private int _myCount;
  private List<CellController> _cells = new List<CellController>();
  private float _maxRadius = 0.01f;

  /// <summary>
  /// Takes the owner id from the first cell, which must be a PlayerController; returns -1 when
  /// there are no cells.
  /// </summary>
  public int GetId()
  {
    foreach (var item in _cells)
    {
      return ((PlayerController)item).OwnerId;
    }
    return -1;
  }

  public void AddCell(CellController cell)
  {
    _cells.Add(cell);
  }

  public void RemoveCell(CellController cell)
  {
    _cells.Remove(cell);
  }

  public void Clear()
  {
    _cells.Clear();
  }

  public int Count
  {
    get
    {
      return _cells.Count;
    }
  }

  public float SumRadius
  {
    get
    {
      return _sumRadius;
    }
  }

  public float MaxRadius
  {
    get
    {
      return _maxRadius;
    }
  }

  public float Mass
  {
    get
    {
      return _myMass;
    }
  }

  public List<CellController> Parts
  {
    get
    {
      return _cells;
    }
  }


	/// <summary>
	/// Returns the largest single-axis x or y offset of any cell from center, not a Euclidean
	/// distance, with 0.01 as the floor; e.g. a cell offset by (3, 4) contributes 4.
	/// </summary>
	public float MyMaxDistance(Vector3 center)
	{
    float max = 0.01f;
		foreach (CellController item in _cells)
		{
			float xdif = Mathf.Abs(center.x - item.transform.position.x);
			float ydif = Mathf.Abs(center.y - item.transform.position.y);
      max = Mathf.Max(max, Mathf.Max(ydif, xdif));
		}
    return max;
	}

  public float RefreshRadius()
  {
    int sum = 0;
    _maxRadius = 0.01f;

    foreach (CellController item in _cells)
    {
      sum += item.GetMass();
      _maxRadius = Mathf.Max(_maxRadius, item.GetRadius());
    }

    // The sum radius is recomputed only when total mass or cell count changed. It is the radius of
    // a circle whose area equals the mass, scaled up by as much as 20% as the count goes from 1 to
    // 10; e.g. mass 314 with 10 cells gives about 10 * 1.2 = 12.
    if (_myMass != sum || _myCount != _cells.Count)
    {
      _myCount = _cells.Count;
      _myMass = sum;

      _sumRadius = Mathf.Sqrt(sum / Mathf.PI);
      float bonus = 1f + Mathf.InverseLerp(1f, 10f, _cells.Count) * 0.2f;
      _sumRadius *= bonus;
    }

    return _sumRadius;
  }

  public Vector3 MassCenter()
  {
    if (_cells.Count == 1)
    {
      return _cells[0].transform.position;
    }

    // mass center
    Vector3 center = Vector3.zero;
    float totalMass = 0f;
    foreach (CellController item in _cells)
    {
      totalMass += item.GetMass();
      center.x += item.transform.position.x * item.GetMass();
      center.y += item.transform.position.y * item.GetMass();
    }

    // Divides by total mass to get the weighted average of x and y positions; z is forced to 0.
    center /= totalMass;
    center.z = 0f;
    return center;
  }
}
