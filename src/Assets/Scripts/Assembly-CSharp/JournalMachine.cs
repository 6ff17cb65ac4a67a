/*
 * Shows one scrolling page of journal text in an immediate-mode GUI box and sets every hologram
 * sprite to the image for that page. SwitchToPage is the single entry point that changes pages; it
 * clamps the index, swaps the hologram images and resets the scroll. Buttons call SwitchToPage and
 * Scroll from outside. OnGUI redraws the current page each GUI pass, but only while no system
 * menu, book or fullscreen fade is showing, so the text box never draws over those screens.
 */
using UnityEngine;

public class JournalMachine : MonoBehaviour
{
	/// <summary>
	/// Nine pages of journal text. Page 0 is the instruction page shown at Start, and the last is
	/// the treasure-room message. Each string is also the key passed to LocalText.Get in OnGUI, so
	/// changing the English wording also changes the lookup key.
	/// </summary>
	public static string[] m_entryContent = new string[]
	{
		"\n\n1. INSERT MEMORY CARTRIDGE\n\n2. PRESS BUTTON\n\n3. INSERT ALL CARTRIDGES TO UNLOCK SECRET COMPARTMENT", 
		"- Entry 1.\n\tMummy and Daddy love me very much\n\n- Entry 22.\n\tToday I asked Mummy what would happen when she and Daddy died. She explained that Anna and I would rule together. I can’t wait! Anna and I will spend all our time together ruling the Ark! We’ll be able to make speeches together like Father! We’ll do puzzles all day and play games!  We’ll be able to bathe in the sacred waters. We will make excellent empresses!", 
		"- Entry 100\n\tMummy took Anna and I to The Vault of War today. She said she wanted to show us the worst of mankind. I liked the fire and the soldiers. I thought the weapons were very beautiful.  Anna started to cry, but I wasn’t crying at all. That made me angry. I pushed her into the water. She sunk so fast! Mummy told me that Anna could have been killed and now she’s terrified of the water! I feel a little bad I guess. It was her fault for crying though.\n\n- Entry 146\n\tI had to sit through one of Anna’s sisterly talks again today. She told me how much I meant to her and made an attempt to bond with me. Lovely. I did my usual sister act. Laughing, shoulder touching. Looking into my sister’s eyes with genuine heartfelt emotion! I swear there is nothing going on in that head of hers. Clearly I was meant to be different. My one green eye sees things that my parents cannot. As I pass the people in the Ark, they bow and call me your excellency. That is what I am. I have a plan for my people. Anna does not. All she cares about are her puzzles and books. I am the leader.", 
		"- Entry 311\n\tIt was my birthday today. Like everything else here, it was shared. Nothing is my own. “Share with your sister Pandora” “Let Anna have a turn Pandora” “You’ve upset your sister Pandora.” That is all I ever hear. You can imagine my surprise when my father presented me with a gift of my very own. He told me that Jacob had made it for me. It was a game. An amazing game called ZEM. I’ve spent all day playing it and although it confounds me, I see it’s purpose and my mind grows stronger.\n\n- Entry 516\n\tSo... the secret is out. Today I called Anna a “vacuous pig”. (That is not a secret. Though I seem to be the only one who notices.) Well, apparently SHE seems to think she’s quite intelligent because the argument that followed was one of our worst. So much so that she even admitted me the following in a fit of anger: The game I have been playing for years and have almost mastered. The one gift I’ve received in my entire life JUST FOR ME was built for ANNA! It makes sense now. I was so blind. She loves her puzzles. SHE was the one who suggested I have it as some sort of secret maneuver to gain favor with the King. She just wanted to hold it over me.\nJust keep being their favorite, Anna.\nI will never forget this.\nEver.", 
		"- Entry 842\n\tFather told me today that I would be staying down here in the Ark as the custodian of history once the palace is built. Anna will be the Empress as she has shown, and I quote, “A better understanding of what it is to lead.” I have seen no evidence of this. Even with all my experience studying magic under Jacob’s tutelage, they still won’t listen to me. I’ve even managed to manipulate the meteors!\n\n\tA vapid girl who shares my face will steal my birthright? I think not. It is time to show them who the true leader is and take matters into my own hands.\n\n- Entry 843\n\tFear. I have realized today that there is no greater motivator than fear. It is my ally. It is my assassin and will serve me well in the days to come as Empress. Fear is what will keep my people in line. Fear is what will finish the sky palace ahead of schedule. Fear is what killed my sister tonight.  She had 12 years to overcome her fear of the water and learn to swim like everyone else on this ark. But she was weak. She was always weak. All I had to do was push. Fear did the rest.", 
		"- Entry 1025\n\tThe Sky palace is complete! A full 2 years ahead of schedule. My parents, sick with grief could not stand being here anymore. They don’t even look at me anymore. They blame me for not rescuing her. If only they knew. It was not how I intended to push the schedule ahead, but it worked. We begin the move tomorrow.\n\n- Entry 1236\n\tAh Jacob. I knew you would eventually become a problem. Even though of everyone here I feel as if you have the most love for me. Your attempts to make me conform to your ideal of what a leader should be were noble, if not misguided. Today you were watching me too closely. You saw what I was doing. Even though I lied and said I was practicing independent study of alchemy, I knew you saw the poison. If only I didn’t need you and your expertise. But I do. It is time to implemen---- ENTRY CORRUPTED", 
		"- Entry 1300\n\tI had the life support engineers arrested and executed today. It seems there was a carbon monoxide leak in my parents bedroom last night. Neither of them woke up. How \"unfortunate\". It is time to begin planning the coronation. I am the Empress now.\n\n- Entry 3498\n\tI’m having ZEM, my wondrous game, moved to the treasury. I am becoming obsessed with it. It is... taking up far too much of my time. Jacob is G%^^\nENTRY CORRUPTED", 
		"- Entry 10256\n\n\t- ENTRY CORRUPTED -  DISPLAY RETRIEVED DATA:\n\np2%*lpp&qq  BUILT--- #reate armor that would extend our lives. Even now I feel the power course through me as the coup outside thunders around me. They are at the gates. I saved them! I brought them to this paradise!  How dare they. I will show them all. I will turn nature itself against them ERROR88719** 1010s. PASS **\n\n\n- Entry 678246\n\tShe’s still alive? Right under my nose the whole time! Curse you Jacob, curse you and your plans and your contingencies. It is no matter. The game Jacob made so many years ago was intended for Anna. This is the game he made just for me. He just doesn’t realize it. Her mind is too fragile. She doesn’t know who or where she is. This is almost too easy. Once again I feel I am 19. All I need to do is push. This time I’ll make sure she stays dead.", 
		"** [ IMPERIAL TREASURE ROOM ] **\n\n- TREASURE ROOM IS LOCKED -\n\n- UNLOCK TREASURE ROOM BY ACTIVATING ZEM GLYPHS -\n\n* SECRET KEY COMPARTMENT IS NOW UNLOCKED *\n\n----ERROR PRECEDES TRUTH----"
	};

	public Rect m_positionRect;

	public Rect m_viewRect;

	public GUIStyle m_style;

	public GUISkin m_scrollSkin;

	/// <summary>
	/// Every sprite in this array shows the same image, the one chosen for the current page.
	/// </summary>
	public Sprite[] m_hologramSprites;

	/// <summary>
	/// Indexed by page number, so it needs at least as many entries as m_entryContent or
	/// SwitchToPage will index past its end.
	/// </summary>
	public SpriteUV[] m_imageContent;

	/// <summary>
	/// Always within 0 to m_entryContent.Length - 1, because SwitchToPage is the only place that
	/// writes it and it clamps first.
	/// </summary>
	protected int m_pageToDisplay;

	protected Vector2 m_scrollPosition;

	public float m_scrollrate = 50f;

	public void Start()
	{
		// Starts on the instruction page, which no JournalMachineButton reaches because buttons
		// add 1 to their index.
		SwitchToPage(0);
	}

	public void SwitchToPage(int p)
	{
		// Out-of-range requests snap to the nearest page instead of failing. With nine entries the
		// range is 0 to 8, so SwitchToPage(12) shows page 8 and SwitchToPage(-1) shows page 0.
		m_pageToDisplay = Mathf.Clamp(p, 0, JournalMachine.m_entryContent.Length - 1);
		for (int i = 0; i < m_hologramSprites.Length; i++)
		{
			m_hologramSprites[i].SetSpriteUV(m_imageContent[m_pageToDisplay]);
		}
		// A new page always opens scrolled to its top.
		m_scrollPosition = Vector2.zero;
	}

	protected void OnGUI()
	{
		// The text is skipped while the system GUI, a book or a fullscreen fade is up, so it never
		// draws on top of them.
		if (!SystemGUI.IsOpen && !Book.Open && !FullscreenFader.Visible)
		{
			GUI.skin = m_scrollSkin;
			GUILayout.BeginArea(m_positionRect);
			// The scroll position is read back from the scroll view each pass, so both the GUI's
			// own scrolling and Scroll feed into the same stored value.
			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);
			GUILayout.Box(LocalText.Get(m_entryContent[m_pageToDisplay]), m_style);
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}

	public void Scroll(int direction)
	{
		// Scrolls at a rate that does not depend on frame rate. With direction 1, a rate of 50 and
		// a 0.02 s frame, the view moves down 1 unit per frame.
		m_scrollPosition += new Vector2(0f, direction * m_scrollrate * Time.deltaTime);
		// Only the top is clamped here, so scrolling up stops at 0.
		m_scrollPosition.y = Mathf.Max(0f, m_scrollPosition.y);
	}
}
