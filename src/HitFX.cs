using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a floating damage number. FinishAnimation destroys the whole object, so each one is used
/// once.
/// </summary>
public class HitFX : MonoBehaviour
{
    public Image anim;
    public Text amount;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(Vector3 targetPosition, int amount)
    {
        this.amount.text = amount.ToString();
        transform.position = targetPosition;
    }

    public void Animate()
    {
        
    }

    public void FinishAnimation()
    {
        Destroy(this.gameObject);
    }
}
