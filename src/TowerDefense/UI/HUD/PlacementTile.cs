/*
 * Drives a placement tile's visuals: SetState and SetTileType swap the base tile material by
 * occupancy or grid type, while SetRender toggles a placement highlight and, for a named tower, a
 * preview quad whose texture, scale and offset are picked by tower-name prefix. Start sets the
 * texture property name and hides the preview, so it should run before any preview is shown.
 */
using TowerDefense.Level;
using UnityEngine;
namespace TowerDefense.UI.HUD
{
public class PlacementTile : MonoBehaviour
	{
		public Material emptyMaterial;
		public Material filledMaterial;
		public Renderer tileRenderer;

		public Material waitBuyMat;
		public Material openMat;
		public Material destroyedMat;
		public Renderer canPlaceRenderer;
		public Material canPlaceMat;
		public Material selectMat;

		public Renderer towerVSRenderer;
		public Material towerVSMat;

		public Texture fire;
		public Texture wood;
		public Texture water;
		private string shaderPropertyName;

		public void SetState(PlacementTileState newState)
		{
			switch (newState)
			{
				case PlacementTileState.Filled:
				{
					if (tileRenderer != null && filledMaterial != null)
					{
						tileRenderer.sharedMaterial = filledMaterial;
					}
					break;
				}
				case PlacementTileState.Empty:
				{
					if (tileRenderer != null && emptyMaterial != null)
					{
						tileRenderer.sharedMaterial = emptyMaterial;
					}
					break;
				}
			}
		}
		/// <summary>
		/// With isOn true and an empty name, only the highlight changes and any preview stays as it
		/// was; turning off hides both.
		/// </summary>
		public void SetRender(bool isOn,string towerName)
		{
			if (canPlaceRenderer.enabled != isOn)
			{
				canPlaceRenderer.enabled = isOn;
			}

			if (isOn && towerName!="")
			{
				SetTowerVirtualshadow(towerName);
			}
			else if(!isOn && towerVSRenderer.enabled)
			{
				towerVSRenderer.enabled = false;
			}
		}

		/// <summary>
		/// Per-element scale and local offset for the preview quad, applied together with the
		/// matching texture in SetTowerVirtualshadow.
		/// </summary>
		private Vector3 fireScale = new Vector3(1.0f,1.0f,1.0f);
		private Vector3 woodScale = new Vector3(0.8f,1.12f,1.0f);
		private Vector3 waterScale = new Vector3(1.55f, 1.35f, 1.0f);

		private Vector3 fireOffset = new Vector3(-0.05f, 0.0f, 0.15f);
		private Vector3 woodOffset = new Vector3(0.0f, 0.0f, 0.3f);
		private Vector3 waterOffset = new Vector3(0.0f, 0.0f, 0.47f);

		/// <summary>
		/// Matching is by prefix, so names with suffixes still match, and a name matching none of
		/// the three prefixes leaves the preview unchanged.
		/// </summary>
		public void SetTowerVirtualshadow(string towerName)
		{
			if (towerName.StartsWith("GrowUpTower"))
			{
				if (!towerVSRenderer.enabled)
				{
					towerVSRenderer.enabled = true;
				}

				// The texture is set on towerVSMat itself, so every renderer sharing that material
				// shows the change.
				towerVSMat.SetTexture(shaderPropertyName,fire);
				towerVSRenderer.transform.localScale = fireScale;
				towerVSRenderer.transform.localPosition = fireOffset;
			}
			else if (towerName.StartsWith("BlinkTower"))
			{
				if (!towerVSRenderer.enabled)
				{
					towerVSRenderer.enabled = true;
				}

				towerVSMat.SetTexture(shaderPropertyName, wood);
				towerVSRenderer.transform.localScale = woodScale;
				towerVSRenderer.transform.localPosition = woodOffset;
			}
			else if (towerName.StartsWith("CopyCatTower"))
			{
				if (!towerVSRenderer.enabled)
				{
					towerVSRenderer.enabled = true;
				}
				towerVSMat.SetTexture(shaderPropertyName, water);
				towerVSRenderer.transform.localScale = waterScale;
				towerVSRenderer.transform.localPosition = waterOffset;
			}
		}

		private void Start()
		{
			shaderPropertyName = "_MainTex";
			// The preview starts hidden until SetRender turns it on with a tower name.
			towerVSRenderer.enabled = false;
		}

		public void SetTileType(PlacementGridType newtype)
		{
			switch (newtype)
			{
				// ENone, EGridCombo and unlisted types leave the tile as it is.
				case PlacementGridType.ENone:
					break;
				case PlacementGridType.EGridWaitBuy:
				{
					if (tileRenderer != null && waitBuyMat != null)
					{
						tileRenderer.sharedMaterial = waitBuyMat;
					}
					break;
				}
				case PlacementGridType.EGridOpen:
				{
					// With an endless level manager present, open tiles are hidden instead of
					// being given openMat.
					if (EndlessLevelManager.instanceExists)
					{
						tileRenderer.enabled = false;
					}
					else if (tileRenderer != null && openMat != null)
					{
						tileRenderer.sharedMaterial = openMat;
					}
					break;
				}
				case PlacementGridType.EGridDestroyed:
				{
					if (tileRenderer != null && destroyedMat != null)
					{
						tileRenderer.sharedMaterial = destroyedMat;
					}
					break;
				}
				case PlacementGridType.EGridCombo:
					break;
				default:
					break;
			}
		}
	}

}
