using UnityEngine;

/// <summary>
/// The weapon the player holds. myDamage is its hitbox, which health switches off when the player
/// dies.
/// </summary>
public class gun : MonoBehaviour
{
    public damageOnTriggerEnter myDamage;
}
