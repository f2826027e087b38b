using UnityEngine;

// Marks the ads shown on the purchase panel; hidden once the game is paid for.
public class Ads : MonoBehaviour
{
}
