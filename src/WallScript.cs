using UnityEngine;

public class WallScript : MonoBehaviour
{
    [SerializeField]
    private GameObject tower;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Anything entering the trigger must accept hitWall, and each entry costs one hp.
        collision.SendMessage("hitWall");
        tower.SendMessage("updateHp", 1);
    }
}
