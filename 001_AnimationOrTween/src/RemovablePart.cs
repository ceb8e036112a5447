/*
 * Car body part that counts hard contacts and, past a hit limit, drops off the car as a free
 * physics body. Init must run first: it adds the trigger collider and kinematic rigidbody, picks
 * the part id from the object name and caches the original vertices that every deformation starts
 * from. SetCarRigidBody supplies the speed that OnTriggerEnter checks. Each counted hit stores the
 * count in VisualDamage and squeezes the mesh, and SetDamage replays a saved count.
 */
using System;
using UnityEngine;

public partial class RemovablePart : MonoBehaviour {
    const float POKE_STRENGTH = 5f;
    /// <summary>
    /// Hits allowed before detaching; OnTriggerEnter tests strictly greater, so the part detaches
    /// on the count after this one.
    /// </summary>
    const int HIT_NUMBER = 5;

    public delegate void OnRemoved(VisualDamage.CAR_PART PartID);
    public OnRemoved OnRemovePart;
    public VisualDamage.CAR_PART m_PartId;

    public int m_hitCounter = 0;
    int m_maxHit = 0;

    Boolean m_isPartRemoved = false;

    Vector3[] m_originalVertices;
    MeshFilter m_mesh;

    Rigidbody m_carRigidBody;

    public void Init() {
        // Add a collider that model does not have.
        BoxCollider bc = gameObject.AddComponent(typeof(BoxCollider)) as BoxCollider;
        // Name matching decides the part id; a name matching none of these keeps the current
        // value, which defaults to BONNET.
        if (gameObject.name.Contains("Bump")) {
            bc.size /= 2;
            m_PartId = VisualDamage.CAR_PART.BUMPER;
        }
        else if (gameObject.name.Contains("Spolier")) {
            m_PartId = VisualDamage.CAR_PART.SPOILER;
        }
        else if (gameObject.name.Contains("Bonnet")) {
            m_PartId = VisualDamage.CAR_PART.BONNET;
        }

        // Add Rigitbody needed for the collisions.
        Rigidbody kRigidBody = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
        // Kinematic, so the part follows its parent and physics does not move it until it is
        // detached.
        kRigidBody.isKinematic = true;

        // Part collider is trigger, receives OnTriggerEnter.
        collider.isTrigger = true;

        // Backup vertex positions.
        m_mesh = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
        m_originalVertices = m_mesh.sharedMesh.vertices;

        m_maxHit = HIT_NUMBER;
    }

    public Boolean IsRemoved() {
        return m_isPartRemoved;
    }

    /// <summary>
    /// Only solid colliders count, and only while the car's rigidbody moves faster than 2 units per
    /// second; with no car rigidbody set, nothing counts.
    /// </summary>
    public void OnTriggerEnter(Collider other) {
        if (!other.isTrigger) {
            if (m_carRigidBody) {
                // Wait for a certain speed
                if (m_carRigidBody.velocity.magnitude > 2) {
                    m_hitCounter++;

                    // m_hitCounter > 5, detach the part.
                    if (m_hitCounter > m_maxHit) {
                        collider.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                        collider.rigidbody.isKinematic = false;
                        collider.isTrigger = false;

                        m_isPartRemoved = true;

                        // Because it's no longer kinematic a little push won't apply. So force apply
                        collider.rigidbody.AddForce(Vector3.up * POKE_STRENGTH, ForceMode.Impulse);

                        // Remember the parts is inside a container that is following the car, if the part drops the
                        // container will continue to follow therefore need to break it.
                        transform.parent = null;

                        // Notify visual damage of the removal.
                        if (OnRemovePart != null) {
                            OnRemovePart.Invoke(m_PartId);
                        }
                    }

                    // Stores the count in the matching VisualDamage static so a later VisualDamage
                    // can restore it through SetDamage.
                    switch (m_PartId) {
                        case VisualDamage.CAR_PART.BUMPER:
                            VisualDamage.BumperInfo = m_hitCounter;
                            break;

                        case VisualDamage.CAR_PART.SPOILER:
                            VisualDamage.SpoilerInfo = m_hitCounter;
                            break;

                        case VisualDamage.CAR_PART.BONNET:
                            VisualDamage.BonnetInfo = m_hitCounter;
                            break;
                    }

                    Debug.Log("RemovablePart::OnTriggerEnter()");
                    // Damage ratio is count over limit, e.g. 3 hits gives 3/5 = 0.6.
                    SetDamageAmount(m_hitCounter / (float)m_maxHit);
                }
            }
        }
    }

    public void SetDamage(int hitcount) {
        m_hitCounter = hitcount;
        // A saved count at or above the limit hides the part instead of deforming it, so a part
        // lost earlier stays gone.
        if (hitcount >= m_maxHit) {
            RemovePart();
        }
        else {
            Debug.Log("RemovablePart::SetDamage() - hitCount = " + hitcount);
            SetDamageAmount(m_hitCounter / (float)m_maxHit);
        }
    }

    public void RemovePart() {
        m_mesh.renderer.enabled = false;
        m_mesh.collider.enabled = false;
        for (int i = 0; i < transform.childCount; ++i) {
            transform.GetChild(i).renderer.enabled = false;
        }
    }

    public void ResetDamage() {
        SetDamageAmount(0.0f);
    }

    /// <summary>
    /// Each vertex moves from its cached original toward kLocalPosition by damageAmount: 0 restores
    /// the original shape, 0.6 moves it 60 percent of the way, and 1 puts it on kLocalPosition.
    /// </summary>
    void SetDamageAmount(float damageAmount) {
        Vector3[] m_newVertices = m_mesh.sharedMesh.vertices;
        for (int i = 0; i < m_originalVertices.Length; ++i) {
            Vector3 dir = m_originalVertices[i] - kLocalPosition;
            m_newVertices[i] = m_originalVertices[i] - (dir * damageAmount);
            m_mesh.sharedMesh.vertices = m_newVertices;
        }
    }

    public void SetCarRigidBody(GameObject car) {
        m_carRigidBody = null;
        if (car != null) {
            Transform carParent = car.transform;
            m_carRigidBody = carParent.rigidbody;

            // Climbs parents from the car object until one has a rigidbody; if none does,
            // m_carRigidBody ends null.
            while (carParent != null && carParent.rigidbody == null) {
                carParent = carParent.parent;

                if (carParent != null) {
                    m_carRigidBody = carParent.rigidbody;
                }
            }
        }
    }
}
