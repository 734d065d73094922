using Rendario.Chess.Gamer;

namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Information related to user interaction
	/// </summary>
	public class UserInfo
	{
		public UserInfo()
		{
		}
	}

	/// <summary>
	/// Information about question and answer
	/// </summary>
	public class QuestionInfo : UserInfo
	{
		private int    _answerNum;
		private string _answerValue;

		public QuestionInfo(int num)
		{
			_answerNum = num;
		}

		public QuestionInfo(string val)
		{
			_answerValue = val;
		}

		public int AnswerNum
		{
			get {return _answerNum;}
			set {_answerNum = value;}
		}

		public string AnswerText
		{
			get {return _answerValue;}
			set {_answerValue = value;}
		}
	}

	/// <summary>
	/// Information about user move 
	/// </summary>
	public class MoveInfo : UserInfo
	{
		private Move _move;

		public MoveInfo(Move move)
		{
			_move = move;
		}

		public Move UserMove
		{
			get {return _move;}
			set {_move = value;}
		}

	}

}
