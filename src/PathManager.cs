/*
 * Returns enemy flight paths by index. An index past the end falls back to the last path, and an
 * empty array logs an error and returns null.
 */
using UnityEngine;

public class PathManager : MonoBehaviour
{
    public SplinePath[] enemyPaths;

    public SplinePath GetPath(int index)
    {
        if (enemyPaths.Length > 0)
        {
            if (index < enemyPaths.Length)
            {
                return enemyPaths[index];
            }
            else
            {
                Debug.Log("Path Index Out of Range.");
                return enemyPaths[enemyPaths.Length-1];
            }
        }else{
            Debug.LogError("Enemey Path Array Empty.");
            return null;
        }
    }
}
