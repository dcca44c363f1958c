using UnityEngine;

/// <summary>
/// 채우기 방식에 사용할 고정 방향
/// </summary>
public enum FixedBorder
{
	/// <summary>
	/// 왼쪽
	/// </summary>
	Left,
	
	/// <summary>
	/// 오른쪽
	/// </summary>
	Right,
	
	/// <summary>
	/// 위쪽
	/// </summary>
	Top,
	
	/// <summary>
	/// 아래쪽
	/// </summary>
	Bottom
}	

/// <summary>
/// 채워지는 스프라이트 클래스
/// </summary>
public class FillSprite : MonoBehaviour 
{
	/// <summary>
	/// 고정 방향
	/// </summary>
	public FixedBorder _FixedBorder;

	/// <summary>
	/// 색칠된 스프라이트 이미지
	/// </summary>
	public Texture2D _Tex;
	
	/// <summary>
	/// 위치 제어용 트랜스폼.
	/// </summary>
	public Transform _Pos;

	/// <summary>
	/// 비율
	/// </summary>
	float m_Rate;
	
	/// <summary>
	/// 스프라이트
	/// </summary>
	Sprite m_Sprite;
	
	/// <summary>
	/// 마지막으로 변경된 고정 방향
	/// </summary>
	FixedBorder m_LastFB;
	
	/// <summary>
	/// 마지막으로 변경된 텍스쳐
	/// </summary>
	Texture2D m_LastTex;

	/// <summary>
	/// 사용될 메시
	/// </summary>
	[SerializeField][HideInInspector]
	Mesh m_Mesh;

	/// <summary>
	/// 폭
	/// </summary>
	[HideInInspector][SerializeField]
	float m_Width;
	
	/// <summary>
	/// 높이
	/// </summary>
	[HideInInspector][SerializeField]
	float m_Height;

	/// <summary>
	/// 정점 위치 배열
	/// </summary>
	[HideInInspector][SerializeField]
	Vector3[] m_Vs = new Vector3[4];

	/// <summary>
	/// uv 배열
	/// </summary>
	[SerializeField][HideInInspector]
	Vector2[] m_UVs = new Vector2[4];

	/// <summary>
	/// 위치 제어용 트랜스폼 위치
	/// </summary>
	Vector3 m_Pos;


	/// <summary>
	/// 스타트
	/// </summary>
	void Start()
	{
		// m_LastFB starts as Left, so any other border makes the first Update rebuild the quad.
		m_LastTex = _Tex;
		m_Mesh = GetComponent<MeshFilter>().sharedMesh;
	}
	//------------------------------------------------------------------------------------------//

	/// <summary>
	/// 갱신
	/// </summary>
	public void Create()
	{
		Mesh mesh = new Mesh();
	
		//	4개의 정점
		m_Width = 0.01f* _Tex.width;
		// Size is texture pixels at 100 per unit, e.g. 256x128 pixels gives 2.56x1.28 units.
		m_Height = 0.01f* _Tex.height;
		// Corner order is 0 top-left, 1 bottom-left, 2 top-right, 3 bottom-right, centred on the
		// origin. Update relies on these indices.
		m_Vs[0] = new Vector2( -m_Width/2, m_Height/2 );
		m_Vs[1] = new Vector2( -m_Width/2, -m_Height/2 );
		m_Vs[2] = new Vector2( m_Width/2, m_Height/2 );
		m_Vs[3] = new Vector2( m_Width/2, -m_Height/2 );
		
		//	UV 좌표
		m_UVs[0] = new Vector2( 0,1 );
		m_UVs[1] = new Vector2( 0,0 );
		m_UVs[2] = new Vector2( 1,1 );
		m_UVs[3] = new Vector2( 1,0 );
		
		mesh.vertices = m_Vs;
		mesh.uv = m_UVs;
		// Two triangles over the shared edge 1-2 cover the quad.
		mesh.triangles = new int[]{0,1,2,2,1,3};
		
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.mesh = mesh;
		m_Mesh = mesh;
		
		Material mat = new Material(Shader.Find("Sprites/Default"));
		mat.mainTexture = _Tex;
		renderer.sharedMaterial = mat;
		
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}
	//------------------------------------------------------------------------------------------//

	/// <summary>
	/// 업데이트
	/// </summary>
	public void Update() 
	{
		if( !_Pos ) 
			return;

		// Each border edits different corners, so a change rebuilds the full quad first. Otherwise
		// the previous border's edits would remain.
		if( (m_LastFB != _FixedBorder) || (m_LastTex != _Tex) )
		{
			Create();
			m_LastFB = _FixedBorder;
			m_LastTex = _Tex;
		}
		
		// Bounds use only the world position, so clamping assumes the object is neither rotated
		// nor scaled.
		float minX = -m_Width / 2 + transform.position.x;
		float maxX = m_Width / 2 + transform.position.x;
		float minY = -m_Height / 2 + transform.position.y;
		float maxY = m_Height / 2 + transform.position.y;
		
		m_Pos = _Pos.position;
		// Clamping keeps the rate within 0..1.
		m_Pos.x = Mathf.Clamp( m_Pos.x, minX, maxX );
		m_Pos.y = Mathf.Clamp( m_Pos.y, minY, maxY );
		
		switch(_FixedBorder)
		{
		case FixedBorder.Left:
			// m_Vs[0].x stays at -w/2 here. With width 2 and the handle at local 0.5, the rate is
			// 0.75: the right edge moves to 0.5 and its UV to 0.75, so the image is cut, not
			// stretched.
			m_Rate = ((m_Pos.x-m_Vs[0].x - transform.position.x) / m_Width);
			
			m_UVs[2].x = m_Rate;
			m_UVs[3].x = m_Rate;
			m_Vs[2].x = m_Pos.x - transform.position.x;
			m_Vs[3].x = m_Pos.x - transform.position.x;
			
			// Mesh arrays are copies, so edits to m_Vs and m_UVs show only after reassigning them.
			m_Mesh.vertices = m_Vs;
			m_Mesh.uv = m_UVs;
			break;
		case FixedBorder.Right:
			// The right edge stays fixed, and the left UV becomes 1 - rate to keep the right part
			// of the image.
			m_Rate = ((m_Vs[2].x-m_Pos.x + transform.position.x) / m_Width);

			m_UVs[0].x = 1 - m_Rate;
			m_UVs[1].x = 1 - m_Rate;
			m_Vs[0].x = m_Pos.x - transform.position.x;
			m_Vs[1].x = m_Pos.x - transform.position.x;
			
			m_Mesh.vertices = m_Vs;
			m_Mesh.uv = m_UVs;
			break;
		case FixedBorder.Top:
			// The top edge stays fixed, and the bottom corners follow the handle.
			m_Rate = ((m_Vs[0].y - m_Pos.y + transform.position.y) / m_Height);
			
			m_UVs[1].y = 1 - m_Rate;
			m_UVs[3].y = 1 - m_Rate;
			m_Vs[1].y = m_Pos.y - transform.position.y;
			m_Vs[3].y = m_Pos.y - transform.position.y;
			
			m_Mesh.vertices = m_Vs;
			m_Mesh.uv = m_UVs;
			break;
		case FixedBorder.Bottom:
			// The bottom edge stays fixed, and the top corners follow the handle.
			m_Rate = ((m_Pos.y-m_Vs[1].y - transform.position.y) / m_Height);
			
			m_UVs[0].y = m_Rate;
			m_UVs[2].y = m_Rate;
			m_Vs[0].y = m_Pos.y - transform.position.y;
			m_Vs[2].y = m_Pos.y - transform.position.y;
			
			m_Mesh.vertices = m_Vs;
			m_Mesh.uv = m_UVs;
			break;
		}
	}
	//------------------------------------------------------------------------------------------//

	/// <summary>
	/// Gizmos로 제작된 스프라이트의 정점 위치를 표시합니다.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		// Corners are local offsets added to position only, so the spheres ignore rotation and
		// scale.
		Gizmos.DrawSphere( m_Vs[0]+transform.position, 0.1f );
		Gizmos.DrawSphere( m_Vs[1]+transform.position, 0.1f );
		Gizmos.DrawSphere( m_Vs[2]+transform.position, 0.1f );
		Gizmos.DrawSphere( m_Vs[3]+transform.position, 0.1f );
	}
	//------------------------------------------------------------------------------------------//
}
