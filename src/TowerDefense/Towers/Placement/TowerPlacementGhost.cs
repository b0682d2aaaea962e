using System.Collections.Generic;
using TeldeVio;
using UnityEngine;

namespace TowerDefense.Towers.Placement
{
    /// <summary>
    /// The see-through copy of a tower that follows the pointer while the tower is dragged or
    /// built. Its renderers take material where the tower may stand and invalidPositionMaterial
    /// elsewhere. A skill tower's ghost can show the reach of its attack (attackArea, a disc one
    /// unit across that is scaled to the skill's radius).
    /// </summary>
    public class TowerPlacementGhost : MonoBehaviour
    {
        public Collider ghostCollider;

        public GameObject attackArea;

        public Material material;

        public Material invalidPositionMaterial;

        /// <summary>
        /// The tower this ghost stands for; the copy that is placed is made from it.
        /// </summary>
        public Tower controller { get; private set; }

        private Renderer[] m_Renderers;
        private bool m_ValidLook = true;

        protected virtual void Awake()
        {
            List<Renderer> renderers = new List<Renderer>();
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (attackArea == null || !r.transform.IsChildOf(attackArea.transform))
                {
                    renderers.Add(r);
                }
            }
            m_Renderers = renderers.ToArray();
        }

        /// <summary>
        /// A drag makes a scene copy of the library tower for its ghost (EndlessGameUI.startDragTower);
        /// that copy, never placed, goes with the ghost. Library prefabs are not in the scene and stay.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (controller != null && controller.placementArea == null && controller.gameObject.activeInHierarchy)
            {
                Destroy(controller.gameObject);
            }
        }

        public void Initialize(Tower tower)
        {
            controller = tower;
            if (attackArea != null)
            {
                attackArea.SetActive(false);
            }
        }

        public void Show()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Move(Vector3 worldPosition, Quaternion rotation, bool validLocation)
        {
            transform.position = worldPosition;
            transform.rotation = rotation;
            if (validLocation == m_ValidLook)
            {
                return;
            }
            m_ValidLook = validLocation;
            Material look = validLocation ? material : invalidPositionMaterial;
            if (look == null)
            {
                return;
            }
            for (int i = 0; i < m_Renderers.Length; i++)
            {
                m_Renderers[i].sharedMaterial = look;
            }
        }

        /// <summary>
        /// Shows the reach of a skill tower of this attribute at this level: the radius is the
        /// skill's atcmod[1] (skilllevelinfo of level + 1, as the skill itself reads it).
        /// </summary>
        public void SetAttackArea(int level, int attributeId)
        {
            if (attackArea == null)
            {
                return;
            }
            skilllevelinfo info = JsonDataCenter.GetSkillLevelInfo(attributeId, level + 1);
            float diameter = info.atcmod[1] * 2f;
            attackArea.transform.localScale = new Vector3(diameter, attackArea.transform.localScale.y, diameter);
            attackArea.SetActive(true);
        }

        /// <summary>
        /// The attack area goes away (the ghost has reached the battle area).
        /// </summary>
        public void fadeOutAttackArea()
        {
            if (attackArea != null && attackArea.activeSelf)
            {
                attackArea.SetActive(false);
            }
        }
    }
}
