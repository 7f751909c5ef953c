/*
 * Replaces this placeholder with the kid model the session asks for. It instantiates the boy or
 * girl prefab at this object's pose and adds the kid behaviour components. It then hands the model
 * to Kid.CopyComponentsTo, switches the model's Animator to physics-step updates and destroys this
 * placeholder at once.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using PrineVia;
using DarkTonic.MasterAudio;

public class KidModels : MonoBehaviour
{
    public GameObject tempModel;
    public GameObject boyModel;
    public GameObject girlModel;

    private Animator animator;


    void Awake()
    {
        GameObject model = null;
        switch (SessionManager.instance.GetKidType())
        {
            case KidType.Boy:
                model = Instantiate(boyModel);
                break;
            case KidType.Girl:
                model = Instantiate(girlModel);
                break;
        }

        model.transform.position = transform.position;
        model.transform.rotation = transform.rotation;
        model.name = "Kid";

        model.AddComponent<TBAudioActor>();
        model.AddComponent<KidAnimEvents>();
        model.AddComponent<KidFootstepSounds>();
        model.AddComponent<KidEmotionController>();
        model.AddComponent<KidIK>();

        Kid kid = GetComponent<Kid>();
        kid.CopyComponentsTo(model);


        model.GetComponent<Animator>().updateMode = AnimatorUpdateMode.AnimatePhysics;
        // DestroyImmediate removes this object within the frame, so the Kid copy must happen
        // before this line.
        DestroyImmediate(gameObject);

    }
}
