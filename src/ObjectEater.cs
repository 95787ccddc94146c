/*
 * Single shared relay that passes a cell-eats-food event to whatever handler is assigned; the
 * default empty delegate lets DoEatObject run before anything subscribes.
 */
using UnityEngine;

public class ObjectEater
{
    public delegate void EatObject(CellController cell, Food food);

    public EatObject EatObjectHandler = delegate (CellController a, Food b) { };
    private static ObjectEater instance;
    public static ObjectEater Instance
    {
        get
        {
            if (instance == null)
                instance = new ObjectEater();
            return instance;
        }
    }
    public void DoEatObject(CellController cell, Food food)
    {
        EatObjectHandler(cell, food);
    }

}
