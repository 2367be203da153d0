/*
 * Scales its object uniformly in a cosine pulse every frame.
 */
using UnityEngine;

public class Pulsation : MonoBehaviour 
{
    public float duration;    
    public float am;
   
    
    private void Start () 
    {   
        
    }
   
    
    void Update () 
    {
        float phase = Time.time / duration * 2 * Mathf.PI;       
        // Scale runs from 1 to 1 + 2·am once per duration seconds, so am 0.1 gives 1.0 to 1.2.
        float scale = Mathf.Cos ( phase ) * am + am + 1;   
        
        transform.localScale = new Vector3 (scale, scale, scale);   
    }
}
