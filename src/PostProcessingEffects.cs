/*
 * Turns on the vignette override in this object's HDRP Volume profile when Actions.OnGravity fires
 * and turns it off on Actions.OnGravityExit. It looks the override up in the profile on each
 * event.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public class PostProcessingEffects : MonoBehaviour
{
    Volume volume;

    Vignette vignette;
    private void OnEnable()
    {
        Actions.OnGravity += OnGravity;
        Actions.OnGravityExit += GravityEnd;
    }

    private void OnDisable()
    {
        Actions.OnGravity -= OnGravity;
        Actions.OnGravityExit -= GravityEnd;
    }

    private void Awake()
    {
        volume = GetComponent<Volume>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnGravity()
    {
        volume.profile.TryGet(out vignette);
        vignette.active = true;
    }   

    void GravityEnd()
    {
        volume.profile.TryGet(out vignette);
        vignette.active = false;
    }
}
