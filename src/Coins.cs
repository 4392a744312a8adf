using UnityEngine;

/// <summary>
/// silverCoin and goldCoin decide whether this coin counts towards the level total.
/// </summary>
public class Coins : MonoBehaviour
{
    public bool silverCoin;
    public bool goldCoin;

    public bool didGet;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
