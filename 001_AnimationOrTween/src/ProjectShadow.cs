/*
 * After movement each frame, publishes global shader values that let shaders map a shadow texture
 * under this object using only its yaw.
 */
using UnityEngine;

public class ProjectShadow : MonoBehaviour {

	public Texture2D m_shadowTexture;
	public float m_shadowLightOffset;
	public Vector4 m_shadowScaleOffset = new Vector4(0.1f, 0.1f, 0.5f, 0.5f);
	
	void LateUpdate() {
    	// The 90° pitch with yaw only keeps the shadow flat whatever the body's roll and pitch.
    	Quaternion bodyWorldOrientation = Quaternion.Euler(90.0f, transform.eulerAngles.y, 0.0f);
    	Matrix4x4 bodyWorldTransform = Matrix4x4.TRS( transform.position, bodyWorldOrientation, transform.lossyScale );

    	Vector4 transformRow1 = bodyWorldTransform.GetRow(0);
    	Vector4 transformRow2 = bodyWorldTransform.GetRow(1);
    	Vector4 transformRow3 = bodyWorldTransform.GetRow(2);

    	// The rows hold the transposed 3×3 part and the negated translation.
    	Vector4 matrixRow1 = new Vector4( transformRow1.x, transformRow2.x, transformRow3.x, -transformRow1.w);
    	Vector4 matrixRow2 = new Vector4( transformRow1.y, transformRow2.y, transformRow3.y, -transformRow2.w);
    	Vector4 matrixRow3 = new Vector4( transformRow1.z, transformRow2.z, transformRow3.z, -transformRow3.w);

    	Shader.SetGlobalVector( "_gMatrixRow1", matrixRow1 );
    	Shader.SetGlobalVector( "_gMatrixRow2", matrixRow2 );
    	Shader.SetGlobalVector( "_gMatrixRow3", matrixRow3 );
    	Shader.SetGlobalTexture( "_gShadowTex", m_shadowTexture );
    	// Follows Unity's _ST layout: scale in xy, offset in zw.
    	Shader.SetGlobalVector( "_gShadowTex_ST", m_shadowScaleOffset );
    	Shader.SetGlobalFloat( "_gShadowOffset", m_shadowLightOffset );
	}
}
