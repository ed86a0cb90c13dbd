/*
 * Turns a slice of a character buffer into a tree of child entities and writes that tree back out
 * as text. Parse walks the container's inclusive body range one character at a time, using two
 * enum values: one for the current phase and one for the kind of entity being built. It also keeps
 * an EntityBounds of index pairs. Each finished attribute, entry, comment line, blank-line marker
 * or nested container goes through an AddNew helper into Subnodes. A nested container shares the
 * same array, gets its own body bounds, and is parsed recursively as soon as it is added.
 * GetString then writes the children back in one of three layouts, chosen by Lines.
 */
using System.Text;

namespace EE {
  public class Container : Entity {
    /// <summary>
    /// Every container in one parse shares this buffer; start and end are the inclusive indices of
    /// this container's body within it.
    /// </summary>
    private char[] data = null;
    private int start = 0;
    private int end = 0;

    /// <summary>
    /// Both accessors simply forward to the base entity.
    /// </summary>
    public override string Name {
      get { return base.Name; }
      set { base.Name = value; }
    }

    /// <summary>
    /// A container carries no value of its own: the getter returns "" and the setter stores ""
    /// whatever is assigned, so all content lives in Subnodes.
    /// </summary>
    public override string Value {
      get { return ""; }
      set { base.Value = ""; }
    }

    /// <summary>
    /// Trimmed by every constructor except the copy constructor. GetString appends it as " # text",
    /// and ToString includes it when it is not "".
    /// </summary>
    public string Comment { get; set; }

    // The setter is protected internal (so it can be used
    // from within the DLLs, but not outside them).
    public Subnodes Subnodes { get; protected internal set; }
    /// <summary>
    /// Lines selects the layout used by GetString. EntitiesPerLine is read only by the
    /// DistributedLine layout.
    /// </summary>
    public LineAlignment Lines { get; set; }
    public int EntitiesPerLine { get; set; }

    /// <summary>
    /// Running count of children written on the current output line in the DistributedLine layout.
    /// GetString resets it to zero at the start and after every line break.
    /// </summary>
    public int EntityPerLineCounter { get; set; }

    /// <summary>
    /// Used by AddNewContainer for nested bodies. It trims the name and comment and records the
    /// body bounds, but does not parse; the caller runs Parse afterwards. A name that is empty or
    /// only spaces raises a ParseException at the file's current position.
    /// </summary>
    internal Container(File file, string name, char[] data, int bodyStart,
                       int bodyEnd, string comment, LineAlignment lines,
                       int entitiesPerLine) : base(file) {
      if (name.Trim() == "") {
        throw new ParseException(file.ToString(), "An attempt to create a " +
                                 "container without a name.",
                                 this.File.Data, this.File.Position);
      }

      this.Name = name.Trim();
      this.Comment = comment.Trim();
      this.Lines = lines;
      this.EntitiesPerLine = entitiesPerLine;
      this.Subnodes = new Subnodes(this);

      this.data = data;
      this.start = bodyStart;
      this.end = bodyEnd;
    }

    // One can create a container without specifying a File object.
    public Container(string name, string comment, LineAlignment lines, int entitiesPerLine) {
      if (name.Trim() == "") {
        throw new System.Exception("An attempt to create a container without a name.");
      }

      this.Name = name.Trim();
      this.Comment = comment.Trim();
      this.Lines = lines;
      this.EntitiesPerLine = entitiesPerLine;
      this.Subnodes = new Subnodes(this);
    }

    // This constructor creates the main root container for parsing.
    public Container(File file, char[] data) : base(file) {
      this.Name = "Root";
      this.Comment = "";
      this.Lines = LineAlignment.MultiLine;
      this.Parent = null;
      this.Depth = -1;
      this.Subnodes = new Subnodes(this);
      this.data = data;
      this.start = 0;
      this.end = data.Length - 1;
    }

    /// <summary>
    /// Copies fields by assignment, so the copy shares the same Subnodes object and data array as
    /// its source; children added through one are visible through the other.
    /// </summary>
    protected Container(Container source) : base(source.File) {
      this.Name = source.Name;
      this.Comment = source.Comment;
      this.Lines = source.Lines;
      this.EntitiesPerLine = source.EntitiesPerLine;
      this.EntityPerLineCounter = source.EntityPerLineCounter;
      this.Parent = source.Parent;
      this.Depth = source.Depth;
      this.Subnodes = source.Subnodes;
      this.data = source.data;
      this.start = source.start;
      this.end = source.end;
    }

    /// <summary>
    /// Runs a character-level state machine over data[start..end]. phase says what is being read,
    /// newEntity says which kind of entity to emit when the current item closes, and bounds holds
    /// the start and end indices of the left side, right side and comment. Example with body
    /// "a\n\nb": 'a' opens a left side; the first '\n' emits entry "a" and enters NewLine; the
    /// second '\n' opens a blank run at index 2; 'b' closes the run through AddNewWhitespace,
    /// yielding WhiteSpace(1), and then starts a new left side.
    /// </summary>
    public void Parse() {
      var bounds = new EntityBounds();
      ParsePhase phase = ParsePhase.Looking;
      NewEntity newEntity = NewEntity.None;

      int i;
      bool isInline;
      int lineEnd;
      LineAlignment entityLines;
      int entityEPL;

      for (i = this.start; i <= this.end; i++) {
        // Updated before each character is handled, so a nested Container constructor that throws
        // during this scan reports the index being scanned.
        this.File.Position = i;

        switch (phase) {
        // At the start of a line, the first endline opens a blank-line run at its own index, and
        // later endlines keep the same run open. Spaces and tabs match no branch and are skipped.
        // Any character that starts an item first closes an open run, which covers everything up
        // to the previous character.
        case ParsePhase.NewLine:
          if (Parser.IsEndline(this.data[i])) {
            if (newEntity == NewEntity.Whitespace) {
              continue;
            }

            bounds.Set(i, -1);
            newEntity = NewEntity.Whitespace;
          } else if (Parser.IsQuote(this.data[i])) {
            if (newEntity == NewEntity.Whitespace) {
              bounds.Set(-2, i - 1);
              AddNewWhitespace(this.data, bounds.Start, bounds.End);
              newEntity = NewEntity.None;
            }

            bounds.Set(i, -1);
            newEntity = NewEntity.Entry;  // Decided beforehand.
            phase = ParsePhase.RecordingQuotedEntry;
          } else if (Parser.IsCommentStart(this.data[i])) {
            if (newEntity == NewEntity.Whitespace) {
              bounds.Set(-2, i - 1);
              AddNewWhitespace(this.data, bounds.Start, bounds.End);
              newEntity = NewEntity.None;
            }

            newEntity = NewEntity.Comments;  // Decided beforehand.
            phase = ParsePhase.RecordingCommentLine;
            bounds.Set(i + 1, -1);  // Ignore the first character.
          } else if (Parser.IsLegalLHSCharacter(this.data[i])) {
            if (newEntity == NewEntity.Whitespace) {
              bounds.Set(-2, i - 1);
              AddNewWhitespace(this.data, bounds.Start, bounds.End);
              newEntity = NewEntity.None;
            }

            phase = ParsePhase.RecordingLHS;
            bounds.Set(i, -1);
          } else if (Parser.IsAssignmentOperator(this.data[i])) {
            // These three characters can only follow a left-hand side, so meeting one at the start
            // of a line is always an error.
            throw new ParseException(this.File.ToString(), "Assignment " +
                                     "operator found in the beginning of " +
                                     "the line.", this.data, i);
          } else if (Parser.IsOpeningBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Opening brace " +
                                     "found in the beginning of the line.",
                                     this.data, i);
          } else if (Parser.IsClosingBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Closing brace " +
                                     "found in the beginning of the line.",
                                     this.data, i);
          }
          break;
        // The initial phase. Unlike NewLine, an endline here only moves to NewLine and does not
        // open a blank run. So for body "\n\nx" the run starts at the second endline, index 1,
        // rather than the first.
        case ParsePhase.Looking:
          if (Parser.IsEndline(this.data[i])) {
            phase = ParsePhase.NewLine;
          } else if (Parser.IsLegalLHSCharacter(this.data[i])) {
            phase = ParsePhase.RecordingLHS;
            bounds.Set(i, -1);
          } else if (Parser.IsQuote(this.data[i])) {
            bounds.Set(i, -1);
            newEntity = NewEntity.Entry;  // Decided beforehand.
            phase = ParsePhase.RecordingQuotedEntry;
          } else if (Parser.IsCommentStart(this.data[i])) {
            newEntity = NewEntity.Comments;
            phase = ParsePhase.RecordingCommentLine;
            bounds.Set(i + 1, -1);  // Ignore the first character.
          } else if (Parser.IsAssignmentOperator(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Assignment " +
                                     "operator without left-hand side " +
                                     "found.", this.data, i);
          } else if (Parser.IsOpeningBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Opening brace " +
                                     "without left-hand side found.",
                                     this.data, i);
          } else if (Parser.IsClosingBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Closing brace " +
                                     "without left-hand side found.",
                                     this.data, i);
          }
          break;
        // The left-hand side ends at whitespace (it may still be an attribute), at an assignment
        // operator, at an endline (it is a bare entry), or at a comment marker (an entry with a
        // comment). A brace or quote touching it is an error.
        case ParsePhase.RecordingLHS:
          if (Parser.IsWhiteSpace(this.data[i])) {
            bounds.Set(-2, i - 1);
            phase = ParsePhase.LookingForAssignmentOperator;
          } else if (Parser.IsAssignmentOperator(this.data[i])) {
            bounds.Set(-2, i - 1);
            phase = ParsePhase.LookingForRHS;
          } else if (Parser.IsEndline(this.data[i])) {
            bounds.Set(-2, i - 1);
            AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
            bounds.Reset();
            phase = ParsePhase.NewLine;
          } else if (Parser.IsCommentStart(this.data[i])) {
            newEntity = NewEntity.Entry;  // Decided beforehand.
            // The six-value Set fills left-hand start, left-hand end, right-hand start,
            // right-hand end, comment start and comment end. -2 keeps a field and -1 clears it.
            // The comment begins after the comment marker.
            bounds.Set(-2, i - 1, -1, -1, i + 1, -1);
            phase = ParsePhase.RecordingComment;
          } else if (Parser.IsOpeningBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Opening brace " +
                                     "found immediately after the text.",
                                    this.data, i);
          } else if (Parser.IsClosingBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Closing brace " +
                                     "found immediately after the text.",
                                     this.data, i);
          } else if (Parser.IsQuote(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Quote found " +
                                     "inside left-hand side data.", this.data,
                                     i);
          }
          break;
        // Bounds run from the opening quote to the closing quote inclusive, and AddNewEntry strips
        // both. For "a b" at indices 0 to 4 the stored text is the three characters between them.
        // Only a quote or an endline ends this phase, so comment markers and braces inside quotes
        // are kept as text.
        case ParsePhase.RecordingQuotedEntry:
          if (Parser.IsQuote(this.data[i])) {
            bounds.Set(-2, i, -1, -1, -1, -1);
            newEntity = NewEntity.Entry;  // Decided beforehand.
            phase = ParsePhase.LookingForComment;
          } else if (Parser.IsEndline(this.data[i])) {
            throw new ParseException(this.File.ToString(), "An entry " +
                                     "enclosed in quotes interrupted by the " +
                                     "end of line.", this.data, i);
          }
          break;
        // Reached after a left-hand side followed by whitespace. Further whitespace is skipped. An
        // assignment operator makes it an attribute, while an endline or a comment marker makes it
        // a bare entry.
        case ParsePhase.LookingForAssignmentOperator:
          if (Parser.IsAssignmentOperator(this.data[i])) {
            newEntity = NewEntity.Attribute;
            phase = ParsePhase.LookingForRHS;
          } else if (Parser.IsEndline(this.data[i])) {
            bounds.Set(-2, i - 1);
            AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
            bounds.Reset();
            phase = ParsePhase.NewLine;
          } else if (Parser.IsCommentStart(this.data[i])) {
            bounds.Set(-2, i - 1, -1, -1, i + 1, -1);
            newEntity = NewEntity.Entry;
            phase = ParsePhase.RecordingComment;
          } else if (Parser.IsLegalLHSCharacter(this.data[i])) {
            // A second word on the same line without an assignment operator: the first word is
            // stored as a bare entry, and a new left-hand side starts at this character.
            bounds.Set(-2, i - 1);
            AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
            bounds.Set(i, -1);
            newEntity = NewEntity.None;
            phase = ParsePhase.RecordingLHS;
          } else if (Parser.IsOpeningBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Unexpected " +
                                     "opening brace found.", this.data, i);
          } else if (Parser.IsClosingBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Unexpected " +
                                     "closing brace found.", this.data, i);
          } else if (Parser.IsQuote(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Unexpected quote " +
                                     "found.", this.data, i);
          }
          break;
        // Whitespace after the assignment operator falls through and is skipped. The first value
        // character, quote or opening brace decides whether the right side is a plain value, a
        // quoted value or a nested container.
        case ParsePhase.LookingForRHS:
          if (Parser.IsLegalRHSCharacter(this.data[i])) {
            newEntity = NewEntity.Attribute;
            phase = ParsePhase.RecordingQuotelessAttributeRHS;
            bounds.Set(-2, -2, i, -1);
          } else if (Parser.IsQuote(this.data[i])) {
            newEntity = NewEntity.Attribute;
            phase = ParsePhase.RecordingQuotedAttributeRHS;
            bounds.Set(-2, -2, i, -1);
          } else if (Parser.IsOpeningBrace(this.data[i])) {
            // The child body runs from one past the brace to one before the index
            // FindMatchingDelimiter returns. So for a returned index k, RHSEnd is k - 1.
            bounds.Set(-2, -2,
                       i + 1,
                       Parser.FindMatchingDelimiter(this.File, this.data,
                                                    i + 1, this.end,
                                                    out isInline) - 1);
            // isInline comes from FindMatchingDelimiter. A true value marks the child as
            // single-line, and the layout is not measured further.
            newEntity = isInline ? NewEntity.SingleLineContainer
                                 : NewEntity.MultiLineContainer;

            // Even if the container was not empty, it might have spanned
            // multiple lines. Therefore, we want to continue the outer
            // loop parsing from the end of the container.
            i = bounds.RHSEnd + 1;
            // With a returned index k, i becomes k, and the loop's increment resumes scanning at k
            // + 1. The character at k is therefore never examined by this container.
            phase = ParsePhase.LookingForComment;
          } else if (Parser.IsEndline(this.data[i])) {
            // This is a difficult situation; we need to look ahead and
            // see if the next line has the opening brace. We might have
            // to skim through entire lines, if the assignment and opening
            // brace were separated by more than one newline.
            lineEnd = i;

            // Skips spaces and endlines after an assignment that ended its line. The scan stops at
            // this.end, so when the rest of the body is blank, data[end] is the character tested
            // for a brace.
            while (lineEnd < this.end &&
                   (Parser.IsWhiteSpace(this.data[lineEnd]) ||
                   Parser.IsEndline(this.data[lineEnd]))) {
              lineEnd += 1;
            }

            // For "a =" followed by blank lines and then "{", the container body is measured from
            // the brace found by the lookahead, not from the original position.
            if (Parser.IsOpeningBrace(this.data[lineEnd])) {
              bounds.Set(-2, -2, lineEnd + 1,
                         Parser.FindMatchingDelimiter(this.File, this.data,
                                                      lineEnd + 1, this.end,
                                                      out isInline) - 1);
              newEntity = isInline ? NewEntity.SingleLineContainer
                                   : NewEntity.MultiLineContainer;

              // Even if the container was not empty, it might have spanned
              // multiple lines. Therefore, we want to continue the outer
              // loop parsing from the end of the container.
              i = bounds.RHSEnd + 1;
              phase = ParsePhase.LookingForComment;
            } else {
              // Anything other than an opening brace after the blank lines, including a plain
              // value on the next line, is rejected.
              throw new ParseException(this.File.ToString(), "End line " +
                                       "after assignment operator.",
                                       this.data, i);
            }
          } else if (Parser.IsCommentStart(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Comments appear " +
                                     "after assignment operator.", this.data,
                                     i);
          } else if (Parser.IsAssignmentOperator(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Double assignment " +
                                     "operator.", this.data, i);
          } else if (Parser.IsClosingBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Closing brace " +
                                     "found after assignment operator.",
                                     this.data, i);
          }
          break;
        // A complete attribute, entry or container is waiting to be stored. Spaces are skipped, a
        // comment marker attaches a trailing comment, and an endline stores the item according to
        // newEntity. The comment fields are cleared to -1 first, so the stored comment is "".
        case ParsePhase.LookingForComment:
          if (Parser.IsCommentStart(this.data[i])) {
            bounds.Set(-2, -2, -2, -2, i + 1, -1);
            phase = ParsePhase.RecordingComment;
          } else if (Parser.IsEndline(this.data[i])) {
            switch (newEntity) {
            case NewEntity.Attribute:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              AddNewAttribute(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd, -1, -1);
              break;
            case NewEntity.Entry:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
              break;
            case NewEntity.SingleLineContainer:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              // Single-line containers get an EntitiesPerLine of -1, which GetString never reads
              // for the SingleLine layout.
              AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd, -1, -1,
                              EE.LineAlignment.SingleLine, -1);
              break;
            case NewEntity.MultiLineContainer:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              // The layout and per-line count of a multi-line child are worked out from its own
              // body text before it is built.
              Parser.DecideLineAlignment(this.data, bounds.RHSStart,
                                         bounds.RHSEnd, out entityLines,
                                         out entityEPL);
              AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd, -1, -1,
                              entityLines, entityEPL);
              break;
            default:
              throw new ParseException(this.File.ToString(), "Unexpected " +
                                       "result when looking for post-entity " +
                                       "comments.", this.data, i);
            }

            bounds.Reset();
            phase = ParsePhase.NewLine;
          } else if (Parser.IsLegalLHSCharacter(this.data[i]) ||
                     Parser.IsQuote(this.data[i])) {
            // Another item on the same line first stores the current one. For example, "a = 1 b =
            // 2" stores attribute a = 1 when 'b' is reached, and then reads b = 2 as a second
            // attribute.
            switch (newEntity) {
            case NewEntity.Attribute:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              AddNewAttribute(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd, -1, -1);
              break;
            case NewEntity.Entry:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
              break;
            case NewEntity.SingleLineContainer:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd, -1, -1,
                              EE.LineAlignment.SingleLine, -1);
              break;
            case NewEntity.MultiLineContainer:
              bounds.Set(-2, -2, -2, -2, -1, -1);
              Parser.DecideLineAlignment(this.data, bounds.RHSStart,
                                         bounds.RHSEnd, out entityLines,
                                         out entityEPL);
              AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd, -1, -1,
                              entityLines, entityEPL);
              break;
            default:
              throw new ParseException(this.File.ToString(), "Unexpected " +
                                       "result when looking for post-entity " +
                                       "comments.", this.data, i);
            }

            // A new left-hand side, or a quoted entry, on the same line starts right after the
            // previous entity is stored by its kind.
            bounds.Set(i, -1);
            phase = ParsePhase.RecordingLHS;
            // The bounds already start at the quote, so only the phase and entity kind need
            // switching to read a quoted entry.
            if (Parser.IsQuote(this.data[i])) {
              newEntity = NewEntity.Entry;  // Decided beforehand.
              phase = ParsePhase.RecordingQuotedEntry;
            }
          } else if (Parser.IsAssignmentOperator(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Assignment " +
                                     "operator found after an entity.",
                                     this.data, i);
          } else if (Parser.IsOpeningBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Opening brace " +
                                     "found after an entity.", this.data, i);
          } else if (Parser.IsClosingBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Closing brace " +
                                     "found after an entity.", this.data, i);
          }
          break;
        // The end index lands on the closing quote itself. AddNewAttribute sees the leading quote
        // and drops both quote characters.
        case ParsePhase.RecordingQuotedAttributeRHS:
          if (Parser.IsQuote(this.data[i])) {
            bounds.Set(-2, -2, -2, i);
            newEntity = NewEntity.Attribute;
            phase = ParsePhase.LookingForComment;
          } else if (Parser.IsEndline(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Right-hand side " +
                                     "enclosed in quotes interrupted by the " +
                                     "end of line.", this.data, i);
          }
          break;
        // A plain value ends at whitespace, at an endline (where it is stored at once), or at a
        // comment marker. The comment marker sets the value's end and the comment's start in one
        // call.
        case ParsePhase.RecordingQuotelessAttributeRHS:
          if (Parser.IsWhiteSpace(this.data[i])) {
            bounds.Set(-2, -2, -2, i - 1);
            newEntity = NewEntity.Attribute;
            phase = ParsePhase.LookingForComment;
          } else if (Parser.IsEndline(this.data[i])) {
            bounds.Set(-2, -2, -2, i - 1);
            AddNewAttribute(this.data, bounds.LHSStart, bounds.LHSEnd,
                            bounds.RHSStart, bounds.RHSEnd, -1, -1);
            bounds.Reset();
            phase = ParsePhase.NewLine;
          } else if (Parser.IsCommentStart(this.data[i])) {
            bounds.Set(-2, -2, -2, i - 1, i + 1, -1);
            newEntity = NewEntity.Attribute;  // Decided beforehand.
            phase = ParsePhase.RecordingComment;
          } else if (Parser.IsAssignmentOperator(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Assignment " +
                                     "operator found immediately after a " +
                                     "right-hand side of an attribute.",
                                     this.data, i);
          } else if (Parser.IsOpeningBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Opening brace " +
                                     "found immediately after a right-hand " +
                                     "side of an attribute.", this.data, i);
          } else if (Parser.IsClosingBrace(this.data[i])) {
            throw new ParseException(this.File.ToString(), "Closing brace " +
                                     "found immediately after a right-hand " +
                                     "side of an attribute.", this.data, i);
          } else if (Parser.IsQuote(this.data[i])) {
            // The error points at the attribute's left-hand start rather than at the stray quote.
            throw new ParseException(this.File.ToString(), "Possibly missing " +
                                     "opening quote for the right-hand side " +
                                     "of an attribute.", this.data,
                                     bounds.LHSStart);
          }
          break;
        // The comment runs from one past the marker to the character before the endline, keeping
        // any leading spaces. Only an endline ends it.
        case ParsePhase.RecordingComment:
          if (Parser.IsEndline(this.data[i])) {
            switch (newEntity) {
            case NewEntity.Attribute:
              bounds.Set(-2, -2, -2, -2, -2, i - 1);
              AddNewAttribute(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd,
                              bounds.CMTStart, bounds.CMTEnd);
              break;
            case NewEntity.Entry:
              // An entry has no right-hand side, so those fields are cleared; AddNewEntry reads
              // only the left side and the comment.
              bounds.Set(-2, -2, -1, -1, -2, i - 1);
              AddNewEntry(this.data, bounds.Start, bounds.End,
                          bounds.CMTStart, bounds.CMTEnd);
              break;
            case NewEntity.SingleLineContainer:
              bounds.Set(-2, -2, -2, -2, -2, i - 1);
              AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd,
                              bounds.CMTStart, bounds.CMTEnd,
                              EE.LineAlignment.SingleLine, -1);
              break;
            case NewEntity.MultiLineContainer:
              bounds.Set(-2, -2, -2, -2, -2, i - 1);
              Parser.DecideLineAlignment(this.data, bounds.RHSStart,
                                         bounds.RHSEnd, out entityLines,
                                         out entityEPL);
              AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                              bounds.RHSStart, bounds.RHSEnd, bounds.CMTStart,
                              bounds.CMTEnd, entityLines, entityEPL);
              break;
            default:
              throw new ParseException(this.File.ToString(), "Unexpected " +
                                       "result when recording post-entity " +
                                       "comments.", this.data, i);
            }

            bounds.Reset();
            newEntity = NewEntity.None;
            phase = ParsePhase.NewLine;
          }
          break;
        // The comment text is everything after the marker up to the character before the endline.
        case ParsePhase.RecordingCommentLine:
          if (Parser.IsEndline(this.data[i])) {
            bounds.Set(-2, i - 1);
            AddNewCommentLine(this.data, bounds.Start, bounds.End);
            bounds.Reset();
            newEntity = NewEntity.None;  // Decided beforehand.
            phase = ParsePhase.NewLine;
          }
          break;
        }
      }
      // The body may end without a final endline, so the last phase decides how to finish the
      // pending item. Finished states store it as it stands, unfinished quoted or right-hand parts
      // throw, and NewLine alone falls through to close a blank run.
      switch (phase) {
      case ParsePhase.NewLine:
        break;
      case ParsePhase.Looking:
        // Do nothing.
        return;
      // For a body that ends with "a" and no endline, the entry "a" is stored, running up to
      // this.end.
      case ParsePhase.RecordingLHS:
        // The file ends without the assignment operator and RHS for this
        // entity. Reading it as is.
        bounds.Set(-2, this.end);
        AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
        return;
      case ParsePhase.LookingForAssignmentOperator:
        // Same reason as above.
        bounds.Set(-2, this.end);
        AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
        return;
      // For a body ending in "a = 1", the value runs to this.end.
      case ParsePhase.RecordingQuotelessAttributeRHS:
        // The container ends while recording the right-hand side of an
        // attribute. Adding this attribute as is.
        bounds.Set(-2, -2, -2, this.end);
        AddNewAttribute(this.data, bounds.LHSStart, bounds.LHSEnd,
                        bounds.RHSStart, bounds.RHSEnd, -1, -1);
        return;
      case ParsePhase.RecordingCommentLine:
        bounds.Set(-2, this.end);
        AddNewCommentLine(this.data, bounds.Start, bounds.End);
        return;
      // Same dispatch as at an endline inside the loop, but the item closes at the body's end.
      case ParsePhase.LookingForComment:
        switch (newEntity) {
        case NewEntity.Attribute:
          bounds.Set(-2, -2, -2, -2, -1, -1);
          AddNewAttribute(this.data, bounds.LHSStart, bounds.LHSEnd,
                          bounds.RHSStart, bounds.RHSEnd, -1, -1);
          return;
        case NewEntity.Entry:
          bounds.Set(-2, -2, -2, -2, -1, -1);
          AddNewEntry(this.data, bounds.Start, bounds.End, -1, -1);
          return;
        case NewEntity.SingleLineContainer:
          bounds.Set(-2, -2, -2, -2, -1, -1);
          AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                          bounds.RHSStart, bounds.RHSEnd, -1, -1,
                          EE.LineAlignment.SingleLine, -1);
          return;
        case NewEntity.MultiLineContainer:
          bounds.Set(-2, -2, -2, -2, -1, -1);
          Parser.DecideLineAlignment(this.data, bounds.RHSStart, bounds.RHSEnd,
                                     out entityLines, out entityEPL);
          AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                          bounds.RHSStart, bounds.RHSEnd, -1, -1,
                          entityLines, entityEPL);
          return;
        default:
          throw new ParseException(this.File.ToString(), "Unexpected result " +
                                   "when looking for post-entity comments.",
                                   this.data, this.end);
        }
      // The trailing comment extends to this.end.
      case ParsePhase.RecordingComment:
        switch (newEntity) {
        case NewEntity.Attribute:
          bounds.Set(-2, -2, -2, -2, -2, this.end);
          AddNewAttribute(this.data, bounds.LHSStart, bounds.LHSEnd,
                          bounds.RHSStart, bounds.RHSEnd, bounds.CMTStart,
                          bounds.CMTEnd);
          return;
        case NewEntity.Entry:
          bounds.Set(-2, -2, -1, -1, -2, this.end);
          AddNewEntry(this.data, bounds.Start, bounds.End, bounds.CMTStart,
                      bounds.CMTEnd);
          return;
        case NewEntity.SingleLineContainer:
          bounds.Set(-2, -2, -2, -2, -2, this.end);
          AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                          bounds.RHSStart, bounds.RHSEnd, bounds.CMTStart,
                          bounds.CMTEnd, EE.LineAlignment.SingleLine, -1);
          return;
        case NewEntity.MultiLineContainer:
          bounds.Set(-2, -2, -2, -2, -2, this.end);
          Parser.DecideLineAlignment(this.data, bounds.RHSStart, bounds.RHSEnd,
                                     out entityLines, out entityEPL);
          AddNewContainer(this.data, bounds.LHSStart, bounds.LHSEnd,
                          bounds.RHSStart, bounds.RHSEnd, bounds.CMTStart,
                          bounds.CMTEnd, entityLines, entityEPL);
          return;
        default:
          throw new ParseException(this.File.ToString(), "Unexpected result " +
                                   "when recording post-entity comments.",
                                   this.data, this.end);
        }
      // An assignment with nothing after it before the body ends cannot form an attribute.
      case ParsePhase.LookingForRHS:
        // End of container encountered.
        throw new ParseException(this.File.ToString(), "End of container " +
                                 "encountered when looking for a right-hand " +
                                 "side of an attribute.", this.data, this.end);
      case ParsePhase.RecordingQuotedAttributeRHS:
        // End of container encountered.
        throw new ParseException(this.File.ToString(), "End of container " +
                                 "encountered when recording a right-hand " +
                                 "side of an attribute enclosed in quotes.",
                                 this.data, this.end);
      case ParsePhase.RecordingQuotedEntry:
        throw new ParseException(this.File.ToString(), "End of container " +
                                 "encountered when recording an entry " +
                                 "enclosed in quotes.", this.data, this.end);
      default:
        return;
      }

      // Adding any trailing whitespaces.
      if (bounds.LHSStart > -1) {
        bounds.Set(-2, this.end);
        AddNewWhitespace(this.data, bounds.LHSStart, bounds.LHSEnd);
      }
    }

    /// <summary>
    /// Index pairs are inclusive, so the length is end - start + 1. A right side starting with the
    /// '"' character is stored without its quotes, using length rhsEnd - rhsStart - 1. For example,
    /// "abc" at indices 10 to 14 gives the substring from 11 of length 3. The flag q records
    /// whether the value was quoted. A comment start of -1 gives an empty comment.
    /// </summary>
    private void AddNewAttribute(char[] data, int lhsStart, int lhsEnd,
                                 int rhsStart, int rhsEnd, int cmtStart,
                                 int cmtEnd) {
      string lhs = new string(data, lhsStart, lhsEnd - lhsStart + 1);
      string rhs = (data[rhsStart] == '"') ?
                   new string(data, rhsStart + 1, rhsEnd - rhsStart - 1) :
                   new string(data, rhsStart, rhsEnd - rhsStart + 1);
      string cmt = (cmtStart > -1) ?
                   new string(data, cmtStart, cmtEnd - cmtStart + 1) : "";
      bool q = data[rhsStart] == '"';

      this.Subnodes.Add(new Attribute(this.File, lhs, rhs, cmt, q));
    }

    /// <summary>
    /// Builds the comment text from its inclusive bounds and adds it as a child.
    /// </summary>
    private void AddNewCommentLine(char[] data, int lhsStart, int lhsEnd) {
      string cmt = new string(data, lhsStart, lhsEnd - lhsStart + 1);
      this.Subnodes.Add(new CommentLine(this.File, cmt));
    }

    /// <summary>
    /// The child is built on the same buffer and added to Subnodes, then parsed immediately. Its
    /// subtree is therefore complete before the parent resumes scanning, and any ParseException
    /// from inside it propagates out of the parent's Parse.
    /// </summary>
    private void AddNewContainer(char[] data, int lhsStart, int lhsEnd,
                                 int rhsStart, int rhsEnd, int cmtStart,
                                 int cmtEnd, LineAlignment lines,
                                 int entitiesPerLine) {
      string lhs = new string(data, lhsStart, lhsEnd - lhsStart + 1);
      string cmt = (cmtStart > -1) ?
                   new string(data, cmtStart, cmtEnd - cmtStart + 1) : "";
      var container = new Container(this.File, lhs, data, rhsStart, rhsEnd,
                                    cmt, lines, entitiesPerLine);

      this.Subnodes.Add(container);
      container.Parse();
    }

    /// <summary>
    /// Works like AddNewAttribute but on the left side only: a leading '"' strips both quotes and
    /// sets the quoted flag.
    /// </summary>
    private void AddNewEntry(char[] data, int lhsStart, int lhsEnd,
                             int cmtStart, int cmtEnd) {
      string lhs = (data[lhsStart] == '"') ?
                   new string(data, lhsStart + 1, lhsEnd - lhsStart - 1) :
                   new string(data, lhsStart, lhsEnd - lhsStart + 1);
      string cmt = (cmtStart > -1) ?
                   new string(data, cmtStart, cmtEnd - cmtStart + 1) : "";
      bool q = data[lhsStart] == '"';

      this.Subnodes.Add(new Entry(this.File, lhs, cmt, q));
    }

    /// <summary>
    /// Converts a run of blank space into a WhiteSpace child whose count is the number of '\n'
    /// characters in the run. One endline is not counted when the run directly follows an opening
    /// brace, and one is subtracted when a closing brace follows it. Nothing is added unless the
    /// count stays above zero.
    /// </summary>
    private void AddNewWhitespace(char[] data, int start, int end) {
      int depthAdjustment = 0;

      // Checking if the whitespaces are preceeded with an opening brace (jump
      // through tabs and whitespaces).
      var i = start - 1;
      // Walks back over spaces and tabs to find the last other character before the run.
      while (i > 0 && (data[i] == ' ' || data[i] == '\t')) {
        i -= 1;
      }

      if (data[i] == '{') {
        // After an opening brace, the character at start is not counted. So a run of two newlines
        // after "{ " counts as 1.
        i = start + 1;  // Skipping over the opening brace.
      } else {
        i = start;
      }

      while (i <= end) {
        if (data[i] == '\n') {
          depthAdjustment += 1;
        }
        i++;
      }

      // Checking if the whitespaces are followed by a closing brace.
      while (i < data.Length - 1 && (data[i] == ' ' || data[i] == '\t')) {
        i += 1;
      }
      if (i < data.Length && data[i] == '}') {
        depthAdjustment -= 1;
      }

      if (depthAdjustment > 0) {
        this.Subnodes.Add(new WhiteSpace(this.File, depthAdjustment));
      }
    }

    /// <summary>
    /// True when Subnodes holds any child, including comment lines and blank-line markers.
    /// </summary>
    public bool HasAChild() {
      return this.Subnodes.Count > 0;
    }

    /// <summary>
    /// Linear search by exact, case-sensitive name that stops at the first match.
    /// </summary>
    public bool HasAChild(string name) {
      foreach (EE.Entity entity in this.Subnodes) {
        if (entity.Name == name) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Requires both name and value to match on the same child. A child container's Value is always
    /// "", so it can only match an empty value.
    /// </summary>
    public bool HasAChild(string name, string value) {
      foreach (EE.Entity entity in this.Subnodes) {
        if (entity.Name == name && entity.Value == value) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Writes "name = {", then the children in the chosen layout, then "}", followed by " #
    /// comment" when there is one. Children indent themselves through CreateDepth using their own
    /// Depth, and the closing brace uses this container's Depth.
    /// </summary>
    internal override void GetString(StringBuilder output) {
      switch (this.Lines) {
      case LineAlignment.SingleLine:
        output.AppendFormat("{0} = {{", this.Name);

        foreach (var entity in this.Subnodes) {
          // Children are separated by one space. After a commented child has forced a line break,
          // the next child is indented to its depth instead.
          if (Parser.IsEndline(Parser.GetLastChar(output))) {
            Parser.CreateDepth(output, entity.Depth);
          } else {
            output.Append(" ");
          }
          entity.GetString(output);

          if (entity.HasAComment()) {
            output.AppendLine();
          }
        }

        if (Parser.IsEndline(Parser.GetLastChar(output))) {
          Parser.CreateDepth(output, this.Depth);
        } else {
          output.Append(" ");
        }
        output.Append("}");
        break;
      case LineAlignment.DistributedLine:
        output.AppendFormat("{0} = {{", this.Name);
        output.AppendLine();
        this.EntityPerLineCounter = 0;

        // Every child is written the same way as in the SingleLine layout; only the line breaks
        // differ.
        foreach (var entity in this.Subnodes) {
          if (Parser.IsEndline(Parser.GetLastChar(output))) {
            Parser.CreateDepth(output, entity.Depth);
          } else {
            output.Append(" ");
          }
          entity.GetString(output);

          // Entities are placed EntitiesPerLine to a line. A comment forces the line to break
          // early. The counter starts from zero on every call.
          if (!entity.HasAComment() &&
              ++this.EntityPerLineCounter < this.EntitiesPerLine) {
            // For example, with EntitiesPerLine 3 and five uncommented children, the counter
            // reaches 3 at the third child, which breaks the line. The last two children share a
            // line, and the check after the loop adds its endline. With 0 or 1, every child gets
            // its own line.
            continue;
          }

          this.EntityPerLineCounter = 0;
          output.AppendLine();
        }

        // Ensures the closing brace starts on its own line, whether or not the last child already
        // ended one.
        if (!Parser.IsEndline(Parser.GetLastChar(output))) {
          output.AppendLine();
        }
        Parser.CreateDepth(output, this.Depth);
        output.Append("}");
        break;
      case LineAlignment.MultiLine:
        output.AppendFormat("{0} = {{", this.Name);
        output.AppendLine();

        // One child per line, each indented to its own depth.
        foreach (var entity in this.Subnodes) {
          Parser.CreateDepth(output, entity.Depth);
          entity.GetString(output);
          output.AppendLine();
        }

        Parser.CreateDepth(output, this.Depth);
        output.Append("}");
        break;
      }

      // For a container, HasAComment tests for a Comment other than "", as ToString does.
      if (this.HasAComment()) {
        output.AppendFormat(" # {0}", this.Comment);
      }
    }

    /// <summary>
    /// A one-line summary that gives the number of child nodes instead of their text.
    /// </summary>
    public override string ToString() {
      if (this.Comment != "") {
        return string.Format("{0} = {{ {1} subnodes }} # {2}",
                             this.Name, this.Subnodes.Count, this.Comment);
      }
      return string.Format("{0} = {{ {1} subnodes }}",
                           this.Name, this.Subnodes.Count);
    }

    /// <summary>
    /// Two containers are equal when they have the same number of children, every child is equal in
    /// order, and the names and comments match. Lines, EntitiesPerLine and Value are not compared,
    /// and any non-container gives false.
    /// </summary>
    public override bool Equals(Entity other) {
      if (other is Container) {
        var container = other as Container;

        if (container.Subnodes.Count != this.Subnodes.Count) {
          return false;
        }

        for (int i = 0; i < this.Subnodes.Count; i++) {
          if (!container.Subnodes[i].Equals(this.Subnodes[i])) {
            return false;
          }
        }

        return this.Name == container.Name && this.Comment == container.Comment;
      }

      return false;
    }

    // This is an internal enum only.
    private enum ParsePhase {
      NewLine,
      Looking,
      RecordingLHS,
      RecordingQuotedEntry,
      LookingForAssignmentOperator,
      LookingForRHS,
      LookingForComment,
      RecordingQuotedAttributeRHS,
      RecordingQuotelessAttributeRHS,
      RecordingComment,
      RecordingCommentLine
    }

    // This is an internal enum only.
    private enum NewEntity {
      None,
      Attribute,
      Comments,
      Entry,
      SingleLineContainer,
      MultiLineContainer,
      Whitespace
    }
  }

  // This allows programmers to specify where the line breaks go.
  public enum LineAlignment {
    SingleLine,
    DistributedLine,
    MultiLine
  }
}
