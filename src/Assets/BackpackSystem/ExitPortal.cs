/*
 * When the player enters this trigger, adds this run's coins to the saved total, moves the
 * backpack's items to the warehouse, then loads SampleScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitPortal : MonoBehaviour
{
    public Transform player;

    void OnTriggerEnter(Collider other)
    {
        // Either the assigned player transform or any collider tagged Player triggers the exit.
        if (other.transform == player || other.CompareTag("Player"))
        {
            GameManager gm = Object.FindObjectOfType<GameManager>();
            if (gm != null) gm.CommitCoinsToTotal();

            WarehouseSystem warehouse = WarehouseSystem.Instance;
            if (warehouse != null) warehouse.DepositBackpackItems();

            SceneManager.LoadScene("SampleScene");
        }
    }
}
