/*
 * Marks a maze junction and, on Start, turns its list of neighbouring junctions into matching unit
 * direction vectors.
 */
using UnityEngine;

public class Intersect : MonoBehaviour
{

    public bool isTeleporter;
    public bool isHouseEntrance;
    public bool isHouse;

    public GameObject gateWay;

    public Intersect[] nearestIntersect;
    public Vector2[] possibleDirection;

    // Start is called before the first frame update
    void Start()
    {

        // Entry i is the normalized offset toward nearestIntersect[i], so both arrays stay
        // index-aligned. For example, a neighbour 3 units to the right gives (1, 0).
        possibleDirection = new Vector2[nearestIntersect.Length];
        for (int i = 0; i < nearestIntersect.Length; i++)
        {
            Intersect nextInstance = nearestIntersect[i];
            Vector2 tempPossibleDirection = nextInstance.transform.localPosition - transform.localPosition;
            possibleDirection[i] = tempPossibleDirection.normalized;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
