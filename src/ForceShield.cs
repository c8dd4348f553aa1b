/*
 * Drives a ship's force-field effect: it shows, hides and animates the shield, spawns hit ripples,
 * and feeds a command buffer for a post-process pass. Start builds an optional inward-facing copy
 * of the mesh, clones the working materials through SetMaterial and then hides the shield. Once
 * SetOwner is called, Update polls the owner's shield and hull every frame through SetShieldLevel,
 * which calls SetShieldActive and OnHit. The animation state is shieldActivationTime plus
 * shieldActivationDir; Update advances it, and GetIsShieldActive, GetPostprocessMaterial and the
 * shaders read it. Start must run before most other methods, since they use the renderer and
 * materials it sets up.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using FXV;

public class ForceShield : MonoBehaviour{

	/// <summary>
	/// Which faces draw: OUTSIDE_ONLY uses only this object's renderer, OUTSIDE_AND_INSIDE adds a
	/// child with an inward-facing mesh, and INSIDE_ONLY adds that child and disables this object's
	/// renderer.
	/// </summary>
	public enum FXVRenderSidesOptions
	{
		OUTSIDE_ONLY = 0,
		OUTSIDE_AND_INSIDE = 1,
		INSIDE_ONLY = 2
	}
		
	public Light shieldLight;
	private Color lightColor;
	public FXVRenderSidesOptions renderSides;
	public bool shieldActive = true;
	public float shieldActivationSpeed = 1.0f;
	/// <summary>
	/// SetMaterial overwrites this from the material's _ActivationRim, so the default only holds
	/// until Start runs.
	/// </summary>
	private float shieldActivationRim = 0.2f; // shield is hidden when activationtime becomes -activationRim.

	public float hitEffectDuration = 0.5f;
	public Material hitMaterial;
	public Color hitColor;
	public bool autoHitPatternScale = true;

	private GameObject inside;
	private Renderer insideRenderer;

	private Material baseMaterial;
	private Material activationMaterial;
	private Material postprocessMaterial;
	private Material postprocessActivationMaterial;
	private Collider myCollider;
	private CommandBuffer cmdBuffer;

	private Renderer myRenderer;
	
	private SFXPlayer sfxPlayer;
	
	private SpaceObject ownerShip;

	/// <summary>
	/// Added to each hit material's render queue so that later hits draw after earlier ones; it
	/// cycles from 1 to 100.
	/// </summary>
	private int currentHitIndex = 1;

	/// <summary>
	/// Animation progress: 1 is fully shown and 0 is the non-animated hidden value, while an
	/// animated hide runs down to -shieldActivationRim. shieldActivationDir is +1 while rising, -1
	/// while falling and 0 when idle.
	/// </summary>
	private float shieldActivationTime;
	private float shieldActivationDir;
	private int activationTimeProperty;
	private int shieldDirectionProperty;
	/// <summary>
	/// Inward-facing meshes shared by every shield, keyed by the source mesh name plus "_inside",
	/// so shields whose meshes share a name build the flipped copy only once.
	/// </summary>
	static Dictionary<string, Mesh> insideMeshes = new Dictionary<string, Mesh>();

	/// <summary>
	/// Shield value from the previous SetShieldLevel call; a drop below it triggers a hit effect.
	/// </summary>
	private float currentShieldPoints = 0f;

	void  Start (){
			
		myRenderer = GetComponent<Renderer>();
		sfxPlayer = GetComponent<SFXPlayer>();
		// The IDs must exist before SetMaterial and SetShieldActive run further down, because both
		// write these properties.
		activationTimeProperty = Shader.PropertyToID("_ActivationTime");
		shieldDirectionProperty = Shader.PropertyToID("_ShieldDirection");

		shieldActivationDir = 0.0f;
		if (shieldLight) {
			lightColor = shieldLight.color;
		}
		myCollider = transform.GetComponent<Collider>();
		if(shieldActive){
			shieldActivationTime = 1.0f;
			if(myCollider){
				myCollider.enabled = true;
			}
		}else{
			shieldActivationTime = 0.0f;
			if(myCollider){
				myCollider.enabled = false;
			}
		}
		if(shieldLight){
			shieldLight.color = Color.Lerp(Color.black, lightColor, shieldActivationTime);
		}	

		// Builds a child at the same transform and layer that renders the mesh turned inside out.
		if((renderSides == FXVRenderSidesOptions.OUTSIDE_AND_INSIDE) || (renderSides == FXVRenderSidesOptions.INSIDE_ONLY)){	
				
			inside = new GameObject("inside");
			inside.transform.parent = transform;
			inside.transform.localPosition = Vector3.zero;    
			inside.transform.localScale = Vector3.one;
			inside.transform.localRotation = Quaternion.identity;    	
			inside.layer = gameObject.layer;

			MeshRenderer insideMeshRenderer = inside.AddComponent<MeshRenderer>();
			MeshFilter insideMeshFilter = inside.AddComponent<MeshFilter>();
			Mesh originalMesh = gameObject.GetComponent<MeshFilter>().mesh;

			string meshName = originalMesh.name + "_inside";
			Mesh insideMesh = null;

			if(insideMeshes.ContainsKey(meshName)){
				insideMesh = insideMeshes[meshName];
			}else{
				// On a cache miss the mesh is copied, every normal is negated, and the first two
				// indices of each triangle are swapped to reverse its winding, so the faces point
				// inward; for example, triangle (0,1,2) becomes (1,0,2).
				insideMesh = Instantiate(originalMesh);
				Vector3[] norms = insideMesh.normals;
				for(int i=0;i<norms.Length;i++)
					norms[i] = -norms[i];
				insideMesh.normals = norms;
				
				for (int m=0;m<insideMesh.subMeshCount;m++)
				{
					int[] tris = insideMesh.GetTriangles(m);
					for (int i=0;i<tris.Length;i+=3)
					{
						int temp = tris[i + 0];
						tris[i + 0] = tris[i + 1];
						tris[i + 1] = temp;
					}
					insideMesh.SetTriangles(tris, m);
				}
				
				insideMeshes.Add(meshName, insideMesh);
			}

			insideMeshFilter.mesh = insideMesh;
				
			insideRenderer = inside.GetComponent<Renderer>();
			// One step below the default sorting order makes the inside draw before the outer
			// shell wherever sorting order decides.
			insideRenderer.sortingOrder = insideRenderer.sortingOrder-1;
			
			MeshCollider insideMeshCollider = inside.AddComponent<MeshCollider>();
			insideMeshCollider.sharedMesh = insideMesh;
		}
		if(renderSides == FXVRenderSidesOptions.INSIDE_ONLY){
			myRenderer.enabled = false;
		}

		// Clones the renderer's material into the four working materials. insideRenderer must
		// already exist at this point so that it also receives baseMaterial.
		SetMaterial(myRenderer.material);		
		SetHitMaterial(hitMaterial);		

		// Whatever shieldActive chose above, Start ends with the shield hidden, with no animation
		// and no sound: the time is 0 and the renderers and collider are off. SetShieldLevel turns
		// it on later.
		SetShieldActive(false, false, false);

	}

	public void SetOwner(SpaceObject owner){
		ownerShip = owner;
		StartCoroutine(CheckOwner());
	}

	/// <summary>
	/// Checks once per frame until the local network player and its owner exist. It then destroys
	/// this shield's whole GameObject unless the stored owner is that local ship.
	/// </summary>
	private IEnumerator CheckOwner()
	{
		while (SpaceShipNetworkBehaviour.Local == null || SpaceShipNetworkBehaviour.Local.owner == null)
		{
			yield return null;
		}
		if(SpaceShipNetworkBehaviour.Local.owner != (SpaceShipFighter) ownerShip)
			Destroy(this.gameObject);
	}

	/// <summary>
	/// Shows the shield while shield is at least half of shieldMax and isLive is true, and hides it
	/// otherwise. Example: with shieldMax 200, a shield of 100 keeps it on and 99 turns it off.
	/// With isLive false it hides at once without sound; otherwise it fades out with sound.
	/// </summary>
	public void SetShieldLevel(float shield, float shieldMax, bool isLive){
		if(shield >= (shieldMax * 0.5f) && isLive){
			
			if(!GetIsShieldActive()) SetShieldActive(true, true);

			// A drop since the previous call while the shield is shown spawns a hit of radius 10,
			// offset by the integer Random.Range, which gives -5 to 4. A shield activated just
			// above already counts as shown, because activation sets the direction to rising.
			if(GetIsShieldActive() && currentShieldPoints > shield)
			{
				OnHit(new Vector3(ownerShip.transform.position.x + Random.Range(-5, 5), transform.position.y + Random.Range(-5, 5), transform.position.z + Random.Range(-5, 5)), 10);
			}
		}
		else
		{
			if(GetIsShieldActive()) SetShieldActive(false, isLive, isLive);
		}
		
		// Stored after the comparison, so the next call sees this value as the previous one.
		currentShieldPoints = shield;
	}
	
	void OnDestroy(){
		if(inside){
			// The inside mesh cached in the shared dictionary stays for the other shields; only a
			// copy of this shield's own is destroyed.
			Mesh insideMesh = inside.GetComponent<MeshFilter>().mesh;
			if(!insideMeshes.ContainsValue(insideMesh)) Destroy(insideMesh);
		}
		if(baseMaterial){
			Destroy(baseMaterial);
		}
		if(postprocessMaterial){
			Destroy(postprocessMaterial);
		}
		if(postprocessActivationMaterial){
			Destroy(postprocessActivationMaterial);
		}
		if(activationMaterial){
			Destroy(activationMaterial);
		}
	}

	public void SetHitMaterial(Material newMat){
		hitMaterial = newMat;
	}

	/// <summary>
	/// First destroys the previous working materials. It then derives four copies from newMat:
	/// baseMaterial without ACTIVATION_EFFECT_ON for the settled state, activationMaterial with
	/// that keyword for show and hide, and two post-process copies without USE_REFRACTION, of which
	/// only one keeps the activation keyword.
	/// </summary>
	public void SetMaterial(Material newMat){

		if(baseMaterial){
			Destroy(baseMaterial);
		}
		if(postprocessMaterial){
			Destroy(postprocessMaterial);
		}
		if(postprocessActivationMaterial){
			Destroy(postprocessActivationMaterial);
		}
		if(activationMaterial){
			Destroy(activationMaterial);
		}		

		baseMaterial = new Material(newMat);
		// Set before the copies below are made, so each copy starts at the fully shown time.
		baseMaterial.SetFloat(activationTimeProperty, 1.0f);

		postprocessMaterial = new Material(baseMaterial);
		List<string> postKW = new List<string>(postprocessMaterial.shaderKeywords);		
		if(postKW.Contains("USE_REFRACTION")) postKW.Remove("USE_REFRACTION");
		if(postKW.Contains("ACTIVATION_EFFECT_ON")) postKW.Remove("ACTIVATION_EFFECT_ON");
		postprocessMaterial.shaderKeywords = postKW.ToArray();
		
		postprocessMaterial.SetVector(shieldDirectionProperty, new Vector4(1,0,0,0));
		
		postprocessActivationMaterial = new Material(baseMaterial);
		postKW = new List<string>(postprocessActivationMaterial.shaderKeywords);		
		if(postKW.Contains("USE_REFRACTION")) postKW.Remove("USE_REFRACTION");
		postprocessActivationMaterial.shaderKeywords = postKW.ToArray();

		postprocessActivationMaterial.SetVector(shieldDirectionProperty, new Vector4(1,0,0,0));
		
		// Copied before the keyword is stripped from baseMaterial below, so this copy keeps
		// ACTIVATION_EFFECT_ON.
		activationMaterial = new Material(baseMaterial);
		shieldActivationRim = activationMaterial.GetFloat("_ActivationRim");
		List<string> baseKW = new List<string>(baseMaterial.shaderKeywords);
		
		if(baseKW.Contains("ACTIVATION_EFFECT_ON")) baseKW.Remove("ACTIVATION_EFFECT_ON");
		baseMaterial.shaderKeywords = baseKW.ToArray();

		myRenderer.sharedMaterial = baseMaterial;
		if(insideRenderer){
			insideRenderer.sharedMaterial = baseMaterial;
		}

		SetShieldEffectDirection(new Vector3(1,0,0));		
	}
	
	/// <summary>
	/// Each frame this polls the owner, then moves the activation time by shieldActivationSpeed per
	/// second toward 1 or toward -shieldActivationRim. With speed 1 and rim 0.2, showing from 0
	/// takes 1 s and hiding from 1 takes 1.2 s.
	/// </summary>
	void Update(){

		if(ownerShip != null)
			SetShieldLevel(ownerShip.currentShieldCapacity, ownerShip.shieldCapacity, ownerShip.currentHullArmor > 0f);

		if(shieldActivationDir > 0.0f){
			shieldActivationTime += shieldActivationSpeed*Time.deltaTime;
			// At full strength the animation stops and the renderers go back to the settled
			// baseMaterial.
			if(shieldActivationTime >= 1.0f){
				shieldActivationTime = 1.0f;
				shieldActivationDir = 0.0f;	
				myRenderer.material = baseMaterial;
				if(insideRenderer){
					insideRenderer.material = baseMaterial;
				}
			}	
			// Color.Lerp clamps its t to 0..1, so the light stays black for any time at or below
			// 0.
			if(shieldLight){
				shieldLight.color = Color.Lerp(Color.black, lightColor, shieldActivationTime);
			}
		}else if(shieldActivationDir < 0.0f){
			shieldActivationTime -= shieldActivationSpeed*Time.deltaTime;
			// Reaching -rim ends the hide: the renderers are disabled and reset to baseMaterial,
			// ready for the next show.
			if(shieldActivationTime <= -shieldActivationRim){
				shieldActivationTime = -shieldActivationRim;
				shieldActivationDir = 0.0f;
				myRenderer.enabled = false;
				myRenderer.material = baseMaterial;
				if(insideRenderer){
					insideRenderer.enabled = false;
					insideRenderer.material = baseMaterial;
				}
			}	
			if(shieldLight){
				shieldLight.color = Color.Lerp(Color.black, lightColor, shieldActivationTime);
			}
		}
		// Writes the time into whichever material the renderer holds now, which is
		// activationMaterial during an animation. It also writes it into the post-process
		// activation copy that RenderPostprocess uses during that time.
		myRenderer.sharedMaterial.SetFloat(activationTimeProperty, shieldActivationTime);
		postprocessActivationMaterial.SetFloat(activationTimeProperty, shieldActivationTime);
	}
	public bool GetIsShieldActive(){
		// Exact comparisons hold because the time is clamped to exactly 1.0 and the direction is
		// only set to exactly 1, -1 or 0. The result is true once the shield is fully shown or
		// while it rises, and false while it falls.
		return (shieldActivationTime == 1.0f || shieldActivationDir == 1.0f);
	}

	public bool GetIsDuringActivationAnim()
	{
		return shieldActivationDir != 0.0f;
	}
	/// <summary>
	/// When animated, this sets the direction and swaps to activationMaterial, seeded with the
	/// current time and rim, so a reversal mid-fade continues from where it is; during a hide the
	/// renderers stay on until Update reaches -rim. When not animated, the time jumps to 1 or 0 and
	/// the renderers toggle at once. The collider follows active immediately either way, and the
	/// sound uses clip 0 for on and clip 1 for off.
	/// </summary>
	public void SetShieldActive(bool active, bool animated = true, bool sound = true){
		if(animated){
			if(active){
				shieldActivationDir = 1.0f;
			}else{
				shieldActivationDir = -1.0f;
			}
			if(activationMaterial){
				activationMaterial.SetFloat("_ActivationRim", shieldActivationRim);
				activationMaterial.SetFloat(activationTimeProperty, shieldActivationTime);
				postprocessActivationMaterial.SetFloat("_ActivationRim", shieldActivationRim);
				postprocessActivationMaterial.SetFloat(activationTimeProperty, shieldActivationTime);
				myRenderer.sharedMaterial = activationMaterial;
				if(insideRenderer){
					insideRenderer.sharedMaterial = activationMaterial;
				}
			}
			if(active){
				// INSIDE_ONLY keeps the outer renderer off even while shown.
				if(renderSides == FXVRenderSidesOptions.INSIDE_ONLY){
						myRenderer.enabled = false;
				}else {
						myRenderer.enabled = true;
				}
				if(insideRenderer){
					insideRenderer.enabled = true;
				}
			}
		}else{
			if(active){
				shieldActivationTime = 1.0f;
			}else{
				shieldActivationTime = 0.0f;
			}
			shieldActivationDir = 0.0f;
			myRenderer.enabled = active;
			if(insideRenderer){
				insideRenderer.enabled = active;
			}
		}
		
		if(myCollider){
			myCollider.enabled = active;
		}
		
		if(sfxPlayer != null && sound)
			sfxPlayer.Play(active ? 0 : 1);
	}
	
	public void SetShieldEffectDirection(Vector3 dir){
		Vector4 dir4 = new Vector4(dir.x, dir.y, dir.z, 0f);
		myRenderer.material.SetVector(shieldDirectionProperty, dir4);
		baseMaterial.SetVector(shieldDirectionProperty, dir4);
		activationMaterial.SetVector(shieldDirectionProperty, dir4);
		postprocessMaterial.SetVector(shieldDirectionProperty, dir4);
		postprocessActivationMaterial.SetVector(shieldDirectionProperty, dir4);
	}

	/// <summary>
	/// Adds a hit effect on the outer mesh and, in the modes with an inside child, on the flipped
	/// mesh too; hitScale becomes the shader's hit radius.
	/// </summary>
	public void OnHit(Vector3 hitPos, float hitScale){
			AddHitMeshAtPos(gameObject.GetComponent<MeshFilter>().mesh, hitPos, hitScale);
			if((renderSides == FXVRenderSidesOptions.OUTSIDE_AND_INSIDE) || (renderSides == FXVRenderSidesOptions.INSIDE_ONLY)){
				AddHitMeshAtPos(insideRenderer.GetComponent<MeshFilter> ().mesh, hitPos, hitScale);
			}
	}
	
	/// <summary>
	/// Spawns a child with the shield's pose that renders mesh with a fresh copy of hitMaterial.
	/// The hit point is passed in local space, with two tangents spanning its surface plane, and
	/// FXVShieldHit is started with hitEffectDuration.
	/// </summary>
	private void AddHitMeshAtPos(Mesh mesh, Vector3 hitPos, float hitScale){
			GameObject hit = new GameObject("hitFX");
			hit.transform.parent = transform;
			hit.transform.position = transform.position;   
			hit.transform.localScale = Vector3.one;    
			hit.transform.rotation = transform.rotation;   
			hit.layer = LayerMask.NameToLayer("dynamic");

			Vector3 uvHit = transform.InverseTransformPoint(hitPos);
			Vector3 uvHitNormalized = uvHit.normalized;
			// The tangent frame removes from up its part along the hit direction, then takes a
			// cross product. Example: local hit (2,0,0) gives direction (1,0,0), tan1 (0,1,0) and
			// tan2 (0,0,1). A hit straight above or below the centre leaves both tangents zero.
			Vector3 tan1 = Vector3.up - uvHitNormalized * Vector3.Dot(uvHitNormalized, Vector3.up);
			tan1 = tan1.normalized;
			Vector3 tan2 = Vector3.Cross(uvHitNormalized, tan1);

			MeshRenderer hitRenderer = hit.AddComponent<MeshRenderer>();
			MeshFilter hitFilter = hit.AddComponent<MeshFilter>();
			hitFilter.mesh = mesh;

			hitRenderer.material = new Material(hitMaterial);
			hitRenderer.receiveShadows = false;
			hitRenderer.shadowCastingMode = ShadowCastingMode.Off;

			hitRenderer.material.SetVector("_HitPos", uvHit);
			hitRenderer.material.SetVector("_HitTan1", tan1);
			hitRenderer.material.SetVector("_HitTan2", tan2);
			hitRenderer.material.SetFloat("_HitRadius", hitScale);
			hitRenderer.material.SetVector("_WorldScale", transform.lossyScale);
			hitRenderer.material.SetFloat("_HitShieldCovering", 1.0f);
			// Each hit draws one queue slot later than the one before. The index wraps from 100
			// back to 1 below, so hit 101 gets the same offset as hit 1.
			hitRenderer.material.renderQueue = hitRenderer.material.renderQueue + currentHitIndex; 

			// If the shield material lacks _PatternScale, the flag is cleared for good and later
			// hits skip the check.
			if(autoHitPatternScale){
				if(myRenderer.material.HasProperty("_PatternScale")){
					hitRenderer.material.SetFloat("_PatternScale", myRenderer.material.GetFloat("_PatternScale"));
				}else{
					autoHitPatternScale = false;
				}
			}

			hitRenderer.material.color = hitColor;

			FXVShieldHit hitFX = hit.AddComponent<FXVShieldHit>();
			hitFX.StartHitFX(hitEffectDuration);

			currentHitIndex++;
			if(currentHitIndex > 100){
				currentHitIndex = 1;
			}
	}

	/// <summary>
	/// Queues a draw of each enabled shield renderer with the post-process material; nothing is
	/// queued while the object is inactive.
	/// </summary>
	public void RenderPostprocess(CommandBuffer cmd){
		if(myRenderer && gameObject.activeSelf && gameObject.activeInHierarchy){
			if(myRenderer.enabled){
				cmd.DrawRenderer(myRenderer, GetPostprocessMaterial());
			}
			if(insideRenderer){
				if(insideRenderer.enabled){
					cmd.DrawRenderer(insideRenderer, GetPostprocessMaterial());
				}
			}
		}
	}

	public Material GetPostprocessMaterial(){
		// Update feeds the live time only to the activation variant, so that variant is chosen
		// only while an animation runs.
		if(GetIsDuringActivationAnim()){
			return postprocessActivationMaterial;
		}else{
			return postprocessMaterial;
		}
	}

	public Renderer GetRenderer(){
		return myRenderer;
	}
}
