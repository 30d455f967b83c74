using UnityEngine;
using System.Collections.Generic;

public class PoissonDiskGenerator
{
    /// <summary>
    /// Test the given point to see if there is any poisson sample within radius.
    /// </summary>
    /// <param name="grid">an array of (width * height) containing poisson sample </param>
    /// <param name="flag">an array of (width * height) representing whether the given sample is valid</param>
    /// <param name="cellsize"></param>
    /// <param name="gwidth"></param>
    /// <param name="gheight"></param>
    /// <param name="p">The point to be tested</param>
    /// <param name="radius">Radius of the poisson sample</param>
    /// <returns>True if no other point is within the radius</returns>
    static bool IsValidPoint(Vector2[][] grid, bool[][] flag, float cellsize,
                      int gwidth, int gheight,
                      Vector2 p, float radius)
    {
        /* Make sure the point is on the screen */
        if (p.x < 0 || p.x >= 1 || p.y < 0 || p.y >= 1)
            return false;

        /* Check the cells within two of its own, as far as a radius reaches */
        int xindex = (int)Mathf.Floor(p.x / cellsize);
        int yindex = (int)Mathf.Floor(p.y / cellsize);
        int i0 = Mathf.Max(xindex - 2, 0);
        int i1 = Mathf.Min(xindex + 2, gwidth - 1);
        int j0 = Mathf.Max(yindex - 2, 0);
        int j1 = Mathf.Min(yindex + 2, gheight - 1);

        for (int i = i0; i <= i1; ++i)
            for (int j = j0; j <= j1; ++j)
                if (flag[i][j])
                    if (Vector2.Distance(grid[i][j], p) < radius)
                        return false;

        /* If we get here, return true */
        return true;
    }

    /// <summary>
    /// Expects a point already inside [0, 1); a point outside would index past the grid.
    /// </summary>
    static void InsertPoint(Vector2[][] grid, bool[][] flag, float cellsize, Vector2 point)
    {
        int xindex = (int)Mathf.Floor(point.x / cellsize);
        int yindex = (int)Mathf.Floor(point.y / cellsize);

        grid[xindex][yindex] = point;
        flag[xindex][yindex] = true;
    }

    /// <summary>
    /// 泊松采样.
    /// </summary>
    /// <param name="radius">Minimum distance between samples.</param>
    /// <param name="k">limit of samples to choose before rejection (typically k = 30) </param>
    /// <returns></returns>
    public static List<Vector2> PoissonDiskSampling(float radius, int k)
    {
        int N = 2;
        /* Initial container for the samples */
        List<Vector2> samples = new List<Vector2>();

        /* Step 0 */
        Vector2 firstPoint = new Vector2(Random.value, Random.value);
        List<Vector2> processList = new List<Vector2>();

        /* Create a background grid for storing the samples */
        Vector2[][] grid = null;
        bool[][] flag = null;

        /* Init the background grid */
        float cellsize = radius / Mathf.Sqrt(N);

        /* Figure out no. of cells in the grid for our canvas */
        int ncells_width = (int)Mathf.Ceil(1.0f / cellsize) + 1;
        int ncells_height = (int)Mathf.Ceil(1.0f / cellsize) + 1;

        /* Allocate the grid and mark all cells as empty */
        grid = new Vector2[ncells_width][];
        flag = new bool[ncells_width][];

        for (int i = 0; i < ncells_width; ++i)
        {
            grid[i] = new Vector2[ncells_height];
            flag[i] = new bool[ncells_height];

            for (int j = 0; j < ncells_height; ++j) flag[i][j] = false;
        }

        InsertPoint(grid, flag, cellsize, firstPoint);

        /* Update containers */
        samples.Add(firstPoint);
        processList.Add(firstPoint);

        /* Generate other points from points in queue. */
        while (processList.Count > 0)
        {
            /* Pick a random point from the processList */
            int idx = Random.Range(0, processList.Count);
            Vector2 point = processList[idx];

            /* Try to generate k points around the chosen point by
             * changing the distance from the chosen point from [r, 2r] */
            bool found = false;
            // Candidates fall in the ring from radius to 2·radius; the first valid one is kept.
            for (int ki = 0; ki < k; ++ki)
            {
                float theta = Random.value * 2.0f * Mathf.PI;
                float newDistance = Random.Range(radius, 2.0f * radius);
                float newX = point.x + newDistance * Mathf.Cos(theta);
                float newY = point.y + newDistance * Mathf.Sin(theta);
                Vector2 newPoint = new Vector2(newX, newY);

                /* Test to see if this point is valid */
                if (IsValidPoint(grid, flag, cellsize,
                    ncells_width, ncells_height, newPoint, radius))
                {
                    samples.Add(newPoint);
                    InsertPoint(grid, flag, cellsize, newPoint);
                    processList.Add(newPoint);
                    found = true;
                    break;
                }
            }

            // Once k attempts fail, the point is retired, which guarantees the loop ends.
            if (!found) 
                /* Eliminate a sample based on exhaustion */
                processList.RemoveAt(idx);
        }

        return samples;
    }
}
