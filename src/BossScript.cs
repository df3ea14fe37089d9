/*
 * Holds boss health and the damage each axe hit subtracts.
 */
using UnityEngine;

public class BossScript : MonoBehaviour
{
    public float health;
    public float damage;
    public int noOfAxeRequired;
}
