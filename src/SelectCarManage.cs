/*
 * Runs the car selection screen. Start plays looping music and hooks a press handler onto each of
 * the first six entries of m_Cars; on press-down the handler calls CarTweenShow and loads the
 * matching scene E_01 to E_06. CarTweenShow turns off every car's collider and shakes the chosen
 * car. CarLock, called by the scene manager, greys out the cars at indices 1, 2, 4 and 5 and shows
 * or hides the lock sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectCarManage : MonoBehaviour
{
	public GameObject[] m_Cars;
	public SpriteRenderer[] m_Locks;
	SpriteRenderer[] spriteRenderers_1;
	SpriteRenderer[] spriteRenderers_2;
	SpriteRenderer[] spriteRenderers_4;
	SpriteRenderer[] spriteRenderers_5;
	/// <summary>
	/// Reusable buffer of the renderers of the lockable cars; CarLock clears it on each call so
	/// repeated calls don't add duplicates.
	/// </summary>
	List<SpriteRenderer> mList = new List<SpriteRenderer>();
	void Start()
	{
		App.MgrAudio.Play("loop6_happy-kids",true);

		// m_Cars needs at least six entries, and each handler reacts only on press-down, not on
		// release.
		UIEventListener.Get(m_Cars[0]).onPress += (go,isDown) =>
		{
			if(isDown)
			{
				CarTweenShow(m_Cars[0]);
				App.MgrLevel.Load("E_01",1.2f,LoadType.LoadingCacheStreamFadeAsync);
			}
		};

		UIEventListener.Get(m_Cars[1]).onPress += (go,isDown) =>
		{
			if(isDown)
			{
				CarTweenShow(m_Cars[1]);
				App.MgrLevel.Load("E_02",1.2f,LoadType.LoadingCacheStreamFadeAsync);
			}
		};

		UIEventListener.Get(m_Cars[2]).onPress += (go,isDown) =>
		{
			if(isDown)
			{
				CarTweenShow(m_Cars[2]);
				App.MgrLevel.Load("E_03",1.2f,LoadType.LoadingCacheStreamFadeAsync);
			}
		};

		UIEventListener.Get(m_Cars[3]).onPress += (go,isDown) =>
		{
			if(isDown)
			{
				CarTweenShow(m_Cars[3]);
				App.MgrLevel.Load("E_04",1.2f,LoadType.LoadingCacheStreamFadeAsync);
			}
		};

		UIEventListener.Get(m_Cars[4]).onPress += (go,isDown) =>
		{
			if(isDown)
			{
				CarTweenShow(m_Cars[4]);
				App.MgrLevel.Load("E_05",1.2f,LoadType.LoadingCacheStreamFadeAsync);
			}
		};

		UIEventListener.Get(m_Cars[5]).onPress += (go,isDown) =>
		{
			if(isDown)
			{
				CarTweenShow(m_Cars[5]);
				App.MgrLevel.Load("E_06",1.2f,LoadType.LoadingCacheStreamFadeAsync);
			}
		};

	}

	void CarTweenShow(GameObject car)
	{
		App.MgrAudio.Play("press_train_2");

		for(int i = 0;i < m_Cars.Length;i++)
		{
			// Every car's 2D collider is turned off, not just the pressed car's.
			m_Cars[i].collider2D.enabled = false;
		}

		App.MgrTool.TweenShake(car,0f);
	}

	public void CarLock(bool isLock)
	{
		// Renderers are fetched again on each call, so children added since the last call are
		// included; cars 0 and 3 are never dimmed.
		spriteRenderers_1 = m_Cars[1].GetComponentsInChildren<SpriteRenderer>() ;
		spriteRenderers_2 = m_Cars[2].GetComponentsInChildren<SpriteRenderer>() ;
		spriteRenderers_4 = m_Cars[4].GetComponentsInChildren<SpriteRenderer>() ;
		spriteRenderers_5 = m_Cars[5].GetComponentsInChildren<SpriteRenderer>() ;
		mList.Clear();
		mList.AddRange(spriteRenderers_1);
		mList.AddRange(spriteRenderers_2);
		mList.AddRange(spriteRenderers_4);
		mList.AddRange(spriteRenderers_5);

		if(isLock)
		{
			foreach (SpriteRenderer item in mList)
			{
				// A half-grey tint with full alpha darkens the locked cars, and unlocking restores
				// white.
				item.color = new Color(0.5f,0.5f,0.5f,1f);
			}
			for(int j = 0;j < m_Locks.Length;j++)
			{
				m_Locks[j].color = new Color(1f,1f,1f,1f);
			}
		}
		else
		{
			foreach (SpriteRenderer item in mList )
			{
				item.color = new Color(1f,1f,1f,1f);
			}
			for(int j = 0;j < m_Locks.Length;j++)
			{
				// Alpha 0 hides the lock icons instead of deactivating them.
				m_Locks[j].color = new Color(1f,1f,1f,0f);
			}
		}

	}
	
}
