/*
 * Parses a text asset into titled credit pages and plays them as a timed slideshow that can be
 * paused, skipped or cancelled. In Start, a line beginning with '*' starts a new section whose
 * title is the rest of the line, and every other non-empty line becomes content. AddPage cuts long
 * sections into several pages that share the title. Open resets the page index and schedules
 * ShowNextEntry, which fills one or two text columns and arms continueTimer. Update counts that
 * timer down, fades the text out and then schedules either the next page or Close, which hands
 * control back to MainMenu.
 */
using UnityEngine;
using System.Collections.Generic;

public class Credits : MonoBehaviour
{
	/// <summary>
	/// A page with more than half this many lines is shown in two columns.
	/// </summary>
	public int MaxLinesPerPage = 26;
	public tk2dSlicedSprite Background;
	public MainMenu MainMenu;
	public TextAsset CreditsText;
	public tk2dTextMesh Title;
	public List<tk2dTextMesh> Content;
	public tk2dTextMesh AutoPlayHint;
	public GameObject ButtonsRoot;
	
	protected struct Page
	{
		public string Title;
		public List<string> Content;
	}
	/// <summary>
	/// Pages are stored in display order, and a section split by AddPage keeps its pieces next to
	/// each other.
	/// </summary>
	protected List<Page> pages = new List<Page>();
	
	//
	// MonoBehaviour implementation
	//
	
	protected int currentPage;
	/// <summary>
	/// Seconds left before autoplay advances. Zero means no page is currently shown, so Update
	/// ignores input during the 0.5 s gaps between pages.
	/// </summary>
	protected float continueTimer;
	protected bool autoplayStopped;
	
	void Start()
	{
		gameObject.SetActive(false);
		// The text starts fully transparent, so the first tween fades it in from nothing.
		Content[0].color = GameDefines.GrayZeroA;
		Content[1].color = GameDefines.GrayZeroA;
		Title.color = GameDefines.GrayZeroA;
		
		// Splitting on '\n' alone leaves any '\r' from Windows line endings at the end of each
		// line.
		string[] lines = CreditsText.text.Split('\n');
		
		Page currentEntry = new Page();
		
		bool wasFirst = true;
		foreach (string line in lines)
		{
			string processedLine = line;
			// Blank lines are skipped, so they never start a page or add a line of content.
			if (processedLine == string.Empty)
				continue;
			
			if (processedLine[0] == '*')
			{
				// The first title only starts a page; each later title first flushes the page that
				// was being built.
				if (!wasFirst)
				{
					AddPage(currentEntry);
				}
				else
				{
					wasFirst = false;
				}
					
				currentEntry = new Page();
				currentEntry.Content = new List<string>();
				currentEntry.Title = processedLine.Substring(1);
			}
			else
			{
				currentEntry.Content.Add(ProcessEntry(processedLine));
			}
		}
		// Flushes the last section, which no following title would otherwise add.
		AddPage(currentEntry);
	}
	
	private string ProcessEntry(string original)
	{
		// Swaps these specific accented letters for plain Latin ones; every other character passes
		// through unchanged.
		string normalized = original.Replace('ã', 'a');
		normalized = normalized.Replace('é', 'e');
		normalized = normalized.Replace('ß', 's');
		normalized = normalized.Replace('ö', 'o');
		normalized = normalized.Replace('ä', 'a');
		normalized = normalized.Replace('ü', 'u');
		return normalized;
	}
	
	protected void AddPage(Page page)
	{
		// Example with MaxLinesPerPage 26: 60 lines give splitCount 3 and linesPerEntry 20. 50
		// lines give splitCount 2 and linesPerEntry 25, which is then rounded to 26.
		int splitCount = Mathf.CeilToInt(page.Content.Count / (float)MaxLinesPerPage);
		int linesPerEntry = Mathf.CeilToInt(page.Content.Count / (float)splitCount);
		// Rounds an odd count up to even, e.g. 25 becomes 26, so each piece divides cleanly into
		// two columns.
		linesPerEntry += linesPerEntry % 2;
		
		// The later pieces are appended first, so the first piece is inserted back at this index
		// to keep the order.
		int startIndex = pages.Count;
		for (int i = 1; i < splitCount; ++i)
		{
			Page entry = new Page();
			entry.Content = new List<string>();
			entry.Title = page.Title;
			
			for (int j = 0; j < linesPerEntry; ++j)
			{
				int index = i * linesPerEntry + j;
				if (index >= page.Content.Count)
					break;
				
				entry.Content.Add(page.Content[index]);
			}
			
			pages.Add(entry);
		}
		
		if (splitCount > 1)
			page.Content.RemoveRange(linesPerEntry, page.Content.Count - linesPerEntry);
		// Page is a struct, but it shares its Content list, so the trim above also shows in the
		// copy inserted here.
		pages.Insert(startIndex, page);
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
		ColorTween.StartTween(Background.gameObject, GameDefines.BlackZeroA, new Color(0, 0, 0, 0.9f), 0.5f, ColorTween.Type.Linear);
		
		currentPage = 0;
		continueTimer = 0;
		autoplayStopped = false;
		
		UpdateAutoplayText();
		
		// The half-second delay lets the 0.5 s background fade finish before the first page
		// appears.
		Timer.StartTimer(gameObject, 0.5f, new Timer.TimeoutFunction(ShowNextEntry));
	}
	
	private void ShowNextEntry()
	{
		// A "||" in a title becomes a line break.
		Title.text = pages[currentPage].Title.Replace("||", "\n");
		ColorTween.StartTween(Title.gameObject, new Color(0.5f, 0.4f, 0, 0), new Color(0.5f, 0.4f, 0, 1), 0.5f, ColorTween.Type.Linear);
		ColorTween.StartTween(Content[0].gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, ColorTween.Type.Linear);
		
		// A page longer than half of MaxLinesPerPage is split into two columns, and the left
		// column gets the rounded-up half. For example, 26 lines exceed 13 and give 13 per column,
		// while 10 lines stay in one column.
		int minSplitCount = MaxLinesPerPage / 2;
		int linesPerEntry = (pages[currentPage].Content.Count > minSplitCount ? Mathf.CeilToInt(pages[currentPage].Content.Count / 2f) : pages[currentPage].Content.Count);
		string totalContent = string.Empty;
		for (int i = 0; i < linesPerEntry; ++i)
		{
			if (totalContent != string.Empty)
				totalContent += '\n';
			
			totalContent += pages[currentPage].Content[i];
		}
		Content[0].text = totalContent;
		// Raises the title by half the combined estimated heights of the first column and the
		// title, minus 5, so it sits above the text.
		Title.transform.localPosition = Title.transform.localPosition.VectorChangeY((Content[0].GetEstimatedMeshBoundsForString(Content[0].text).size.y + Title.GetEstimatedMeshBoundsForString(Title.text).size.y) / 2 - 5);
		
		if (pages[currentPage].Content.Count > minSplitCount)
		{
			// Moves the first column to the negative of the second column's x, so the two sit
			// symmetrically.
			Content[0].transform.localPosition = Content[0].transform.localPosition.VectorChangeX(-Content[1].transform.localPosition.x);
			ColorTween.StartTween(Content[1].gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, ColorTween.Type.Linear);
			
			totalContent = string.Empty;
			for (int i = 0; i < linesPerEntry; ++i)
			{
				// With an odd line count, the right column ends one line short.
				if (i + linesPerEntry < pages[currentPage].Content.Count)
				{
					if (totalContent != string.Empty)
						totalContent += '\n';
					totalContent += pages[currentPage].Content[i + linesPerEntry];
				}
				Content[1].text = totalContent;
			}
		}
		else
		{
			Content[0].transform.localPosition = Content[0].transform.localPosition.VectorChangeX(0);
			// The second column is hidden at once rather than faded, because single-column pages
			// never faded it in.
			Content[1].color = GameDefines.GrayZeroA;
		}
		
		// Autoplay time grows with length; a 20-line page waits 3 + 2 = 5 seconds.
		continueTimer = 3 + pages[currentPage].Content.Count * 0.1f;
		ButtonsRoot.SetActive(true);
	}
	
	private void Close()
	{
		ColorTween.StartTween(Background.gameObject, new Color(0, 0, 0, 0.9f), GameDefines.BlackZeroA, 0.5f, ColorTween.Type.Linear);
		
		MainMenu.ReturnFromSubMenu();
	}
	
	private void Update()
	{
		if (continueTimer > 0)
		{
			// While autoplay is stopped the timer freezes but stays positive, so Confirm and
			// Cancel still work.
			if (!autoplayStopped)
				continueTimer -= Time.deltaTime;
			
			if (InputController.Instance.GetKeyDown(EInputType.Confirm) || continueTimer <= 0)
			{
				FadeoutText();
				continueTimer = 0;
				// After the last page, Close is scheduled instead of another page.
				if (currentPage < pages.Count - 1)
				{
					++currentPage;
					Timer.StartTimer(gameObject, 0.5f, new Timer.TimeoutFunction(ShowNextEntry));
				}
				else
				{
					ButtonsRoot.SetActive(false);
					Timer.StartTimer(gameObject, 0.5f, new Timer.TimeoutFunction(Close));
				}
			}
			else if (InputController.Instance.GetKeyDown(EInputType.Cancel))
			{
				FadeoutText();
				continueTimer = 0;
				
				ButtonsRoot.SetActive(false);
				Timer.StartTimer(gameObject, 0.5f, new Timer.TimeoutFunction(Close));
			}
			else if (InputController.Instance.GetKeyDown(EInputType.Interact))
			{
				// Interact toggles autoplay without changing the page.
				autoplayStopped = !autoplayStopped;
				UpdateAutoplayText();
			}
		}
	}
	
	private void UpdateAutoplayText()
	{
		if (autoplayStopped)
			AutoPlayHint.text = Utils.LOCA("Continue", ELoca.UI);
		else
			AutoPlayHint.text = Utils.LOCA("Stop", ELoca.UI);
	}
	
	private void FadeoutText()
	{
		ColorTween.StartTween(Content[0].gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.5f, ColorTween.Type.Linear);
		ColorTween.StartTween(Title.gameObject, new Color(0.5f, 0.4f, 0, 1), new Color(0.5f, 0.4f, 0, 0), 0.5f, ColorTween.Type.Linear);
		
		// This test must match the one in ShowNextEntry, so the second column fades out only when
		// it was faded in. It runs before Update increments currentPage.
		int minSplitCount = MaxLinesPerPage / 2;
		if (pages[currentPage].Content.Count > minSplitCount)
		{
			ColorTween.StartTween(Content[1].gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.5f, ColorTween.Type.Linear);
		}
	}
}
