// Working replacement for Grid Framework's rectangular grid (GFRectGrid): a grid point g lies at
// the grid's position plus g times spacing, and WorldToGrid is the inverse.
using UnityEngine;

public class GFRectGrid : MonoBehaviour {
    public Vector3 size = new Vector3(5, 5, 5);
    public Vector3 spacing = Vector3.one;

    public Vector3 GridToWorld(Vector3 gridPoint) {
        return transform.position + Vector3.Scale(gridPoint, spacing);
    }

    /// <summary>An axis with no spacing maps to 0.</summary>
    public Vector3 WorldToGrid(Vector3 worldPoint) {
        Vector3 d = worldPoint - transform.position;
        return new Vector3(Divide(d.x, spacing.x), Divide(d.y, spacing.y), Divide(d.z, spacing.z));
    }

    static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }
}
