using UnityEngine;

public class ActionSwitch : MonoBehaviour
{
    protected Animator mAnim;

    // Use this for initialization
    void Start()
    {
        mAnim = GetComponent<Animator>();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            mAnim.SetBool("SkeletonAttack", true);
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            mAnim.SetBool("SkeletonAttack", false);
        }


    }


}
