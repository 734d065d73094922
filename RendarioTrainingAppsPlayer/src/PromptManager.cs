/*
 * Steps through a pattern of prompt templates and fills each one with time-limited data set by
 * tags before handing it out. Pattern always holds at least one entry, because null or empty is
 * replaced by a single empty prompt, which Clear installs. Each GetNextPrompt call uses up one
 * entry; Reset starts over from the first one and keeps the data, while Clear also discards the
 * data and the pattern.
 */
using System.Collections;
using Rendario.TrainingApps.Player.Tags;

namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Summary description for PromptManager.
	/// </summary>
	internal class PromptManager
	{
		Prompt[]             pattern      = null;
		PromptDataContainer  promptData;
		int                  promptsUsed;

		public int PromptsUsed
		{
			get {return promptsUsed;}
		}

		public int PromptsTotal
		{
			get {return pattern.Length;}
		}

		public Prompt[] Pattern
		{
			get {return pattern;}
			set 
			{
				if (value == null || value.Length == 0)
				{
					pattern = new Prompt[1];
					pattern[0] = Prompt.Empty;
				}
				else
					pattern = value;
			}
		}

		public PromptManager()
		{
			Clear();
		}

		public void Clear()
		{
			promptData = new PromptDataContainer();
			promptsUsed = 0;
			Pattern = null;
		}

		public void TimePassed()
		{
			promptData.TimePassed();
		}

		public void AddData(PromptItemKinds kind, object data, int moves)
		{
			promptData.AddData(kind, data, moves);
		}

		public void Reset()
		{
			promptsUsed = 0;
		}

		public Prompt GetNextPrompt(XMLPlayer player)
		{
			if (PromptsUsed >= PromptsTotal)
				return null;

			Prompt prompt = pattern[promptsUsed++];
			ArrayList prompts = new ArrayList();
			Prompt retprompt;

			// The template is cloned so the data overrides below never change the stored pattern.
			Prompt src = (Prompt)prompt.Clone();
			foreach (PromptItem promptItem in src.items)
			{
				// A ForceMove item gives null, but the entry still counts as used.
				if (promptItem.kind == PromptItemKinds.ForceMove)
					return null;

				object data = null;
				bool ok = promptData.GetData(promptItem.kind, ref data);
				if (ok)
					promptItem.data = data;

				bool okay2add = true;
				switch (promptItem.kind)
				{
					// Markers left without data, from either the container or the pattern, are
					// dropped. Blink data is always replaced by the current move's old position.
					case PromptItemKinds.Markers:
						if (promptItem.data == null)
							okay2add = false;
						break;
					case PromptItemKinds.Blink:
						promptItem.data = player.curMove.OldPos;
						break;
				}

				if (okay2add)
					prompts.Add(promptItem);
			}

			// An empty template, such as the one Pattern installs, also gives null.
			if (prompts.Count == 0)
				return null;

			retprompt = new Prompt();
			
			retprompt.items = (PromptItem[])prompts.ToArray(typeof(PromptItem));

			return retprompt;
		}
	}
}
