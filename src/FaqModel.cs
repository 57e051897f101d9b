/// <summary>
/// Parses a FAQ entry, taking its integer ID from the SortOrder field along with the question and
/// answer text; int.Parse throws on non-integer order text.
/// </summary>
public class FAQModel : AModel {

	private const string kFaqID = "SortOrder";
	private const string kQuestion = "Question";
	private const string kAnswer = "Answer";
	
	public int faqID;
	public string question;
	public string answer;

	public FAQModel ( JSONObject json ) : base ( json ) {
		faqID = int.Parse( json.GetField( kFaqID ).ToStringPlain() );
		question = json.GetField( kQuestion ).ToStringPlain();
		answer = json.GetField( kAnswer ).ToStringPlain();
	}

	public override string kLastModified {
		get {
			return "LastModified";
		}
	}
}
