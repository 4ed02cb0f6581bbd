using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps a row of CubeProjectyle markers spread from initial to final, one per distancePerCube
/// units.
/// </summary>
public class CubePoolManager : MonoBehaviour
{

    public GameObject   objectPref;
    private IEnumerator routine;
    public  Transform   final;
    public  Vector3     initial;             // keeper ball start position

    private List<CubeProjectyle> cubes = new List<CubeProjectyle>();
    private float distancePerCube = 5f; // Every X cubes generated, we determine by the distance they made to the target
    private int desiredCubes;

    public void Init()
    {
        // The spawner starts only once. Later calls do nothing while the routine is set.
        if (routine == null)
        {
            routine = NewSpawner();
            StartCoroutine(routine);
        }
    }

    private IEnumerator NewSpawner()
    {
        while (true)
        {
            if (final != null)
            {
                float distance = Vector3.Distance(initial, final.position);
                // Within 10 units the markers are cleared and the start moves onto the target.
                if (distance > 10)
                {
                    // Repositioning first matches the existing cubes to the new count, so
                    // CreateNewCubes only appends the slots after them.
                    RepositionPooledCubes(distance);
                    CreateNewCubes(distance);
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    Stop();
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    public void RemoveCube(CubeProjectyle c)
    {
        cubes.Remove(c);
    }

    public void RepositionPooledCubes(float distance)
    {
        // El objetivo acá es que las bolas lleguen hasta el objetivo
        // por lo tanto mientras mas cerca se encuentre el target, como el array aumenta proporcional mente a la distancia, 
        // se irán destruyendo las ultimas que se generaron por cada ejecución que se haga
        int cubesInDistance = GetNumberOfCubes(distance);

        // Sólo ejecutar si cambia la cantidad de cubos
        if (cubesInDistance == desiredCubes)
            return;

        // Storing the count means cubes are respaced only when the count changes.
        desiredCubes = cubesInDistance;

        // Example: distance 50 gives 10 cubes spaced 0.1 apart. Cube i starts at 1 - (i+1)*0.1,
        // and a cube whose progress reaches 1 is destroyed.
        float distributionPercent = 1f / cubesInDistance;
        float progress = 0f;

        // Reposition all cubes related to the determined distance
        for (int i = 0; i < cubes.Count; i++)
        {
            progress += distributionPercent;
            if (progress < 1)
            {
                cubes[i].Init(initial, final, 1 - progress);
            }
            else
            {
                Destroy(cubes[i].transform.parent.gameObject);
                cubes.RemoveAt(i);
                // Steps back because RemoveAt shifts the next cube into this index.
                i--;
            }
        }
    }

    public  void CreateNewCubes(float distance)
    {
        int cubesInDistance = GetNumberOfCubes(distance);

        if (cubesInDistance <= 0)
            return;

        float distributionPercent = 1f / cubesInDistance;

        // Starts after the slots of the existing cubes, so new ones continue the same spacing.
        float progress = cubes.Count * distributionPercent;

        CubeProjectyle c = null;
        float targetProgress = 0f;
        while (progress < 1)
        {
            progress += distributionPercent;
            targetProgress = 1 - progress;
            // Slots at or past the target get no cube.
            if (targetProgress > 0)
            {
                c = Instantiate(objectPref).GetComponentInChildren<CubeProjectyle>();
                c.Init(initial, final, 1 - progress);
                cubes.Add(c);
            }

        }
    }

    public  int GetNumberOfCubes(float distance)
    {
        // The division truncates. For example, 23 units / 5 gives 4 cubes.
        return (int)(distance / distancePerCube);
    }

    public  void Stop()
    {
        for (int i = 0; i < cubes.Count; i++)
        {
            if(cubes[i] != null)
            {
                // The parent is destroyed because the parent is the transform that moves.
                Destroy(cubes[i].transform.parent.gameObject);
            }
        }
        cubes.Clear();

        if (final != null)
        {
            // With the start on the target, the distance stays under 10 until the target moves
            // away.
            initial = final.position;
        }
    }
}
