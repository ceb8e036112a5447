/*
 * Drives a car's cosmetic damage: dented body meshes, cracked windows, broken brake lights and
 * detachable parts. The constructor scans the car's mesh filters once and sorts them by name into
 * removable parts (each given a RemovablePart), the two brake lights, and deformable surfaces
 * whose vertex colors encode how far each vertex may be pushed. ApplyCollisionDamage then breaks
 * lights near the contact, advances window crack textures on front or back hits, and dents nearby
 * vertices through PushVertices; SetCarBodyDamage and ResetVisualDamage set every dent to one
 * level. Static hit counts and light flags outlive an instance, so a new one restores part damage
 * unless a repair is pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisualDamage {
    /// <summary>
    /// Contact distance, in world units, within which a brake light breaks.
    /// </summary>
    const float BREAK_LIGHTS_DISTANCE = 1.0f;

    /// <summary>
    /// Scale that maps a vertex color channel from 0..1 to a push offset from -5 to +5.
    /// </summary>
    const float VERTEX_PUSH_LIMIT = 10.0f;
    /// <summary>
    /// Extra radius added at full push strength, widening the dented area on harder hits.
    /// </summary>
    const float COLLISION_EXTEND = 0.8f;

    const float BOTTOM_DAMAGE_REDUCTION = 10.0f;

    /// <summary>
    /// Per-mesh deformation state; originalVertex and damageAmount are indexed by vertex, and
    /// VertexIndexList names the vertices allowed to move.
    /// </summary>
    struct DeformableSurface {
        public MeshFilter mesh;
        public Vector3[] originalVertex;
        public float[] damageAmount;
        public List<int> VertexIndexList;
    };

    private Damage m_Damage;

    /// <summary>
    /// Next index into m_WindowsLevel; it rises by one per crack stage and returns to 0 only in
    /// Clear.
    /// </summary>
    private int m_BreakLevel;

    private bool m_SpoilerRemoved = false;
    private bool m_BonnetRemoved = false;

    private Texture m_BrakeLightTex;
    /// <summary>
    /// Static, so the broken state is shared by every instance until the constructor clears it.
    /// </summary>
    public static bool m_bRlightBroken = false;
    public static bool m_bLlightBroken = false;			

    private GameObject m_BrakeLightsR;
    private GameObject m_BrakeLightsL;

    private List<DeformableSurface> m_DeformableSurface = new List<DeformableSurface>();
    private List<Texture2D> m_WindowsLevel = new List<Texture2D>();
    private List<Material> m_CarWindowMat = new List<Material>();

    public List<RemovablePart> m_Removable = new List<RemovablePart>();

    private ParticleSystem m_glassSmashParticle;
    public ParticleSystem m_engineSmokeParticle;

    public enum CAR_PART {
        BONNET,
        SPOILER,
        BUMPER
    };

    /// <summary>
    /// Hit counts per removable part, written by RemovablePart on each counted hit and replayed
    /// into new parts by InitDamage.
    /// </summary>
    public static int BonnetInfo = 0;
    public static int SpoilerInfo = 0;
    public static int BumperInfo = 0;

    public VisualDamage(Damage damage, GameObject car) {
        m_Damage = damage;

        // Lights start unbroken for each new instance, while the part hit counts are left as
        // stored so InitDamage can replay them.
        m_bRlightBroken = false;
        m_bLlightBroken = false;
        InitDamage(car);
    }

    private void InitDamage(GameObject car) {
        if (car == null) {
            return;
        }

        // Passing true includes inactive children, so disabled meshes are classified too.
        Component[] gameObjects = car.GetComponentsInChildren(typeof(MeshFilter), true);
        if (gameObjects == null) {
            return;
        }

        // Texture name prefix; stays AFF unless a GLODF material supplies another.
        string m_DamageTexture = "AFF";

        for (int i = 0; i < gameObjects.Length; ++i) {
            MeshFilter meshFilter = (MeshFilter)gameObjects[i];
            if (meshFilter != null && meshFilter.sharedMesh != null) {
                // Name tests run in order, so a removable-part name wins over Lig, and a mesh
                // matching neither becomes a deformable surface.
                if (meshFilter.gameObject.name.Contains("Bonnet") ||
                        meshFilter.gameObject.name.Contains("BonDay") ||
                        meshFilter.gameObject.name.Contains("Spolier") ||
                        meshFilter.gameObject.name.Contains("Bump")) {
                    m_Removable.Add(meshFilter.gameObject.AddComponent(typeof(RemovablePart)) as RemovablePart);
                    int iRemovableIndex = m_Removable.Count-1;

                    if (iRemovableIndex >= 0) {
                        m_Removable[iRemovableIndex].OnRemovePart += OnRemovePart;
                        
                        m_Removable[iRemovableIndex].SetCarRigidBody(car);
                        m_Removable[iRemovableIndex].Init();

                        // A pending repair zeroes the stored counts, along with the progression
                        // and distance values, instead of restoring them; otherwise each part
                        // replays its stored count, which may hide it outright.
                        if (RaceManager.m_RepairProceed) {
                            CatseyesManager.m_TotalProgression = 0f;
                            Damage tmpDamage = RaceManager.m_currentDamage;
                            tmpDamage.m_DistanceDriven = 0f;

                            switch (m_Removable[iRemovableIndex].m_PartId) {
                                case VisualDamage.CAR_PART.BUMPER:
                                    BumperInfo = 0;
                                    break;

                                case VisualDamage.CAR_PART.SPOILER:
                                    SpoilerInfo = 0;
                                    break;

                                case VisualDamage.CAR_PART.BONNET:
                                    BonnetInfo = 0;
                                    break;
                            }
                        }
                        else {
                        
                            switch (m_Removable[iRemovableIndex].m_PartId) {
                                case VisualDamage.CAR_PART.BUMPER:
                                    m_Removable[iRemovableIndex].SetDamage(BumperInfo);
                                    break;

                                case VisualDamage.CAR_PART.SPOILER:
                                    m_Removable[iRemovableIndex].SetDamage(SpoilerInfo);
                                    break;

                                case VisualDamage.CAR_PART.BONNET:
                                    m_Removable[iRemovableIndex].SetDamage(BonnetInfo);
                                    break;
                            }
                        }
                    }
                    else {
                        Debug.Log("PL: VisualDamage.InitDamage(): iRemovableIndex < 0, caught and skipped");
                    }
                }
                else if (meshFilter.gameObject.name.IndexOf("Lig", StringComparison.CurrentCultureIgnoreCase) != -1) {
                    // A light name containing neither -R nor -L is ignored; if several match, the
                    // last one found is kept.
                    if (meshFilter.gameObject.name.IndexOf("-R", StringComparison.CurrentCultureIgnoreCase) != -1) {
                        m_BrakeLightsR = meshFilter.gameObject;
                    }
                    else if (meshFilter.gameObject.name.IndexOf("-L", StringComparison.CurrentCultureIgnoreCase) != -1) {
                        m_BrakeLightsL = meshFilter.gameObject;
                    }
                }
                else {
                    // Container for the deformable.
                    DeformableSurface ds = new DeformableSurface();
                    ds.mesh = meshFilter;

                    // Cache all vertices.
                    ds.originalVertex = new Vector3[meshFilter.sharedMesh.vertices.Length];
                    ds.damageAmount = new float[meshFilter.sharedMesh.vertices.Length];
                    meshFilter.sharedMesh.vertices.CopyTo(ds.originalVertex, 0);

                    ds.VertexIndexList = new List<int>();
                    // Vertices whose color differs from col are the deformable ones; vertices
                    // beyond the end of the color array are never listed, and unlisted vertices
                    // are never moved.
                    Color col = new Color(128, 128, 128);
                    for (int j = 0; j < meshFilter.sharedMesh.vertices.Length; ++j) {
                        if (meshFilter.sharedMesh.colors.Length > j) {
                            if (meshFilter.sharedMesh.colors[j] != col) {
                                ds.VertexIndexList.Add(j);
                                ds.damageAmount[j] = 0.0f;
                            }
                        }
                    }

                    m_DeformableSurface.Add(ds);
                }

                // Runs for every classified mesh, parts and lights included, so their window
                // materials also receive crack textures.
                for (int j = 0; j < meshFilter.renderer.materials.Length; ++j) {
                    if (meshFilter.renderer.materials[j].name.IndexOf("window", 0, StringComparison.CurrentCultureIgnoreCase) != -1) {
                        m_CarWindowMat.Add(meshFilter.renderer.materials[j]);
                    }
                    if (meshFilter.renderer.materials[j].name.IndexOf("GLODF", 0, StringComparison.CurrentCultureIgnoreCase) != -1) {
                        // Derives the prefix from the material name: drop the last two characters,
                        // keep characters 1 and 2, prepend A; e.g. Q12GLODFxx becomes Q12GLODF,
                        // then 12, then A12. GLODF materials also join the window list.
                        m_DamageTexture = meshFilter.renderer.materials[j].name.Substring(0, meshFilter.renderer.materials[j].name.Length - 2);
                        m_DamageTexture = m_DamageTexture.Substring(1, 2);
                        m_DamageTexture = "A" + m_DamageTexture;

                        m_CarWindowMat.Add(meshFilter.renderer.materials[j]);
                    }
                }
            }
        }

        // Two crack stages, loaded from the current car's texture folder; a missing asset gives a
        // null entry.
        m_WindowsLevel.Add(Resources.Load("Art/Cars/" + GameManager.GetCurrentCarName() + "/Textures/" + m_DamageTexture + "GLOD2") as Texture2D);
        m_WindowsLevel.Add(Resources.Load("Art/Cars/" + GameManager.GetCurrentCarName() + "/Textures/" + m_DamageTexture + "GLOD3") as Texture2D);

        m_BrakeLightTex = Resources.Load("Art/Cars/" + GameManager.GetCurrentCarName() + "/Textures/" + m_DamageTexture + "LigD2") as Texture2D;

		GameObject kGlass = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Race/ParticleData/Glass_Smash"));
        m_glassSmashParticle = (ParticleSystem)kGlass.GetComponent(typeof(ParticleSystem));
        // Parented at the car origin so the shatter plays wherever the car is.
        m_glassSmashParticle.transform.parent = car.transform;
        m_glassSmashParticle.transform.localPosition = Vector3.zero;

        if (!RaceManager.m_DisableParticles) {
            GameObject kSmoke = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Race/ParticleData/Engine_Smoke"));
            m_engineSmokeParticle = (ParticleSystem)kSmoke.GetComponent(typeof(ParticleSystem));
            // Smoke sits under the car's steam child and stays off until the bonnet comes off.
            m_engineSmokeParticle.transform.parent = car.transform.FindChild("steam");
            m_engineSmokeParticle.transform.localPosition = Vector3.zero;
            m_engineSmokeParticle.enableEmission = false;
        }
        // The repair flag is consumed here, so only this initialisation resets the stored counts.
        RaceManager.m_RepairProceed = false;
    }

    public void Clear() {
        m_DeformableSurface.Clear();

        for (int i = 0; i < m_Removable.Count; ++i) {
            if (m_Removable[i] != null) {
                // Destroys the whole part objects, not just their components.
                UnityEngine.Object.DestroyImmediate(m_Removable[i].gameObject);
            }
        }

        if (m_glassSmashParticle != null)
            UnityEngine.Object.Destroy(m_glassSmashParticle.gameObject);

        if (m_engineSmokeParticle != null)
            UnityEngine.Object.Destroy(m_engineSmokeParticle.gameObject);

        m_WindowsLevel.Clear();
        m_CarWindowMat.Clear();
        m_BreakLevel = 0;
    }


    public void OnRemovePart(CAR_PART partID) {
        // Bumper removal changes nothing here; bonnet removal only counts once smoke exists, so
        // with particles disabled IsBonnetRemoved stays false.
        switch (partID) {
            case VisualDamage.CAR_PART.SPOILER:
                m_SpoilerRemoved = true;
                break;

            case VisualDamage.CAR_PART.BONNET:
                if (m_engineSmokeParticle != null) {
                    m_engineSmokeParticle.enableEmission = true;
                    m_engineSmokeParticle.Play(true);
                    m_BonnetRemoved = true;
                }
                break;
        }
    }

    public bool IsSpoilerRemoved() {
        return m_SpoilerRemoved;
    }

    public bool IsBonnetRemoved() {
        return m_BonnetRemoved;
    }

    // Reset the visual damage.
    public void ResetVisualDamage() {
        if (m_DeformableSurface == null)
            return;

        for (int index = 0; index < m_DeformableSurface.Count; index++) {
            if (m_DeformableSurface[index].mesh != null) {
                Vector3[] vertices = m_DeformableSurface[index].mesh.sharedMesh.vertices;
                Color[] colors = m_DeformableSurface[index].mesh.sharedMesh.colors;
                foreach (int i in m_DeformableSurface[index].VertexIndexList) {
                    Vector3 windowMaxPush;
                    // Push vector from vertex color: each channel c gives c*10 - 5, and x is
                    // negated; r = 0.7 gives 2, then -2.
                    windowMaxPush.x = colors[i].r * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                    windowMaxPush.y = colors[i].g * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                    windowMaxPush.z = colors[i].b * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                    windowMaxPush.x *= -1f;

                    // Damage zero puts each listed vertex back at its cached original and clears
                    // its accumulated damage.
                    float diff = 0.0f;

                    if (diff > 1f) {
                        diff = 1f;
                    }

                    m_DeformableSurface[index].damageAmount[i] = diff;
                    vertices[i] = m_DeformableSurface[index].originalVertex[i] - (windowMaxPush * diff);
                }

                m_DeformableSurface[index].mesh.sharedMesh.vertices = vertices;
            }
        }

        // Removable parts get their original shape back too, though hidden or detached parts stay
        // hidden or detached.
        if (m_Removable != null) {

            for (int i = 0; i < m_Removable.Count; ++i) {
                Debug.Log("ResetVisualDamage");
                m_Removable[i].ResetDamage();
            }
        }
    }

    // Cosmetic damage to body i.e actual repairable damage 
    public void SetCarBodyDamage(float percent) {
        for (int index = 0; index < m_DeformableSurface.Count; index++) {
            if (m_DeformableSurface[index].mesh != null) {
                Vector3[] vertices = m_DeformableSurface[index].mesh.sharedMesh.vertices;
                Color[] colors = m_DeformableSurface[index].mesh.sharedMesh.colors;
                foreach (int i in m_DeformableSurface[index].VertexIndexList) {
                    Vector3 windowMaxPush;
                    windowMaxPush.x = colors[i].r * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                    windowMaxPush.y = colors[i].g * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                    windowMaxPush.z = colors[i].b * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                    windowMaxPush.x *= -1f;

                    // Sets an absolute level rather than adding to existing dents; only values
                    // above 1 are capped.
                    float diff = percent;

                    if (diff > 1f) {
                        diff = 1f;
                    }

                    m_DeformableSurface[index].damageAmount[i] = diff;
                    // Offsets are always taken from the original vertex, so repeated calls do not
                    // compound.
                    vertices[i] = m_DeformableSurface[index].originalVertex[i] - (windowMaxPush * diff);
                }

                m_DeformableSurface[index].mesh.sharedMesh.vertices = vertices;
            }
        }
    }
    // Used for cosmetic collision only
    public void ApplyCollisionDamage(Vector3 contactPoint, float collisionRadius, float collisionForce, Damage.CollisionFace collisionFace, Vector3 ContactPos) {
        if (m_bRlightBroken == false) {
            // Each light breaks at most once; the check uses ContactPos, not contactPoint.
            if (Vector3.Distance(ContactPos, m_BrakeLightsR.transform.position) < BREAK_LIGHTS_DISTANCE) {
                m_BrakeLightsR.renderer.materials[0].mainTexture = m_BrakeLightTex;
                m_bRlightBroken = true;
            }
        }
        if (m_bLlightBroken == false) {
            if (Vector3.Distance(ContactPos, m_BrakeLightsL.transform.position) < BREAK_LIGHTS_DISTANCE) {
                m_BrakeLightsL.renderer.materials[0].mainTexture = m_BrakeLightTex;
                m_bLlightBroken = true;
            }
        }
        if (collisionFace == Damage.CollisionFace.BOTTOM) {
            PushVertices(collisionForce, collisionRadius, contactPoint);
        }
        else if (collisionFace == Damage.CollisionFace.BACK || collisionFace == Damage.CollisionFace.FRONT) {
            // Cracks advance one stage per qualifying front or back hit and stop once both loaded
            // stages have been used.
            if (m_BreakLevel < m_WindowsLevel.Count && collisionForce > m_Damage.m_GlassResistance) {
                foreach (Material mat in m_CarWindowMat) {
                    mat.mainTexture = m_WindowsLevel[m_BreakLevel];
                }

                m_glassSmashParticle.Play(true);

                AudioController.Play("Hit Glass");

                m_BreakLevel++;
            }
            PushVertices(collisionForce, collisionRadius, contactPoint);
        }
        else {
            PushVertices(collisionForce, collisionRadius, contactPoint);
        }
    }

    private void PushVertices(float collisionForce, float collisionRadius, Vector3 contactPoint) {
        // Hits at or below the minimum force, or a visual maximum not above that minimum, leave
        // the body untouched.
        if (collisionForce > m_Damage.m_CollisionForceForBodyDamageMin && m_Damage.m_CollisionForceForBodyVisualDamageMax > m_Damage.m_CollisionForceForBodyDamageMin) {
            //	The Visual Damage Max should only be 1/2 of CollisionForceForBodyMax
            float VisDamMax = m_Damage.m_CollisionForceForBodyVisualDamageMax * 0.5f;

            // Strength from 0 to 1: with minimum 10 and visual maximum 50, VisDamMax is 25, so
            // force 17.5 gives 7.5/15 = 0.5 and force 40 is capped at 1.
            float m_pushLimit = Mathf.Min((1.0f), ((collisionForce - m_Damage.m_CollisionForceForBodyDamageMin) / (VisDamMax - m_Damage.m_CollisionForceForBodyDamageMin)));

            // With strength 0.5 the reach is collisionRadius + 0.4.
            float m_maxRadius = collisionRadius + (COLLISION_EXTEND * m_pushLimit);
            for (int index = 0; index < m_DeformableSurface.Count; index++) {
                Vector3[] vertices = m_DeformableSurface[index].mesh.sharedMesh.vertices;
                Color[] colors = m_DeformableSurface[index].mesh.sharedMesh.colors;

                // The world contact point is brought into each mesh's local space, the space its
                // vertices are stored in.
                Vector3 m_ContactPoint = m_DeformableSurface[index].mesh.transform.worldToLocalMatrix.MultiplyPoint3x4(contactPoint);

                foreach (int vertIndex in m_DeformableSurface[index].VertexIndexList) {
                    Vector3 newVertexPosition = vertices[vertIndex];
                    // Distance is measured from the current, already dented position, not from the
                    // original.
                    Vector3 rad = newVertexPosition - m_ContactPoint;
                    float magnitude = rad.magnitude;

                    if (magnitude < m_maxRadius) {
                        if (m_DeformableSurface[index].damageAmount[vertIndex] < 1f) {
                            Vector3 windowMaxPush;
                            windowMaxPush.x = colors[vertIndex].r * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                            windowMaxPush.y = colors[vertIndex].g * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                            windowMaxPush.z = colors[vertIndex].b * VERTEX_PUSH_LIMIT - (VERTEX_PUSH_LIMIT / 2.0f);
                            windowMaxPush.x *= -1f;

                            // Damage accumulates per vertex: 0.5 then 0.7 gives 1.0 after capping,
                            // and a fully pushed vertex is skipped from then on.
                            float diff = m_DeformableSurface[index].damageAmount[vertIndex] + (m_pushLimit);
                            if (diff > 1f) {
                                diff = 1f;
                            }

                            m_DeformableSurface[index].damageAmount[vertIndex] = diff;
                            vertices[vertIndex] = m_DeformableSurface[index].originalVertex[vertIndex] - (windowMaxPush * diff);
                        }
                    }
                }

                // Writing the array back is what makes the changes show on the mesh.
                m_DeformableSurface[index].mesh.sharedMesh.vertices = vertices;
            }
        }
    }
}
