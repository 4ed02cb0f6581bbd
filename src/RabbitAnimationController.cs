/*
 * Each OnAnimationStart shows or hides the rabbit. With appearAfterRepetitions set to 2, it
 * appears on the 3rd call and then on every 4th.
 */
using UnityEngine;

public class RabbitAnimationController : MonoBehaviour {

    public GameObject rabbit;
    int repetitions = 1;
    public int appearAfterRepetitions;
    
    void OnAnimationStart (){
        if (repetitions > appearAfterRepetitions){
            rabbit.SetActive(true);
            repetitions = 0;
        }
        else{
            repetitions++;
            rabbit.SetActive(false);
        }
    }

}
