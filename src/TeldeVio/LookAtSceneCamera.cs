/*
 * Turns this object to face the same way as the camera named "SceneCamera3D", once and 0.2 s after
 * Start. It then sets the object's local position to offect.
 */
using UnityEngine;

namespace TeldeVio
{
    public class LookAtSceneCamera : MonoBehaviour
    {
        private Camera sceneCamera;
        public Vector3 offect = new Vector3(0f, 0.07f, 0.04f);
        void Start()
        {
            sceneCamera = GameObject.Find("SceneCamera3D").GetComponent<Camera>();
            //组件初始化顺序导致的问题只能用延时解决
            Invoke("LookAtCamera", 0.2f);
        }

        void LookAtCamera()
        {
            // Uses the camera's rotation rather than its position, so the object lines up with the
            // view plane instead of pointing at the camera. It is not updated again afterwards.
            transform.LookAt(transform.position + sceneCamera.transform.rotation * Vector3.forward,
                sceneCamera.transform.rotation * Vector3.up);
            transform.localPosition = offect;
        }

        void Update()
        {
        }
        private void LateUpdate()
        {
        }
    }
}
