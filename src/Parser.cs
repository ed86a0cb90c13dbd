using System;
using System.Text;
using System.IO;

namespace EE
{
    /// <summary>
    /// Static helper class for all tests, bools and boundaries.
    /// </summary>
    internal static class Parser
    {
        /// <summary>
        /// Determine if data is a 'space' character.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsWhiteSpace(char data) { return (data == '\t' || data == ' '); }

        /// <summary>
        /// Determine if data is a 'end line' character.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsEndline(char data) { return (data == '\r' || data == '\n'); }

        /// <summary>
        /// Determine if data is a 'comment start' character.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsCommentStart(char data) { return (data == '#'); }

        /// <summary>
        /// Determine if data is an assignment operator.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsAssignmentOperator(char data) { return (data == '='); }

        /// <summary>
        /// Determine if data is an opening brace.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsOpeningBrace(char data) { return (data == '{'); }

        /// <summary>
        /// Determine if data is an closing brace.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsClosingBrace(char data) { return (data == '}'); }

        /// <summary>
        /// Determine if data is an in a valid range for the left-hand-side.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsLegalLHSCharacter(char data) { return (Char.IsLetterOrDigit(data) || data == '_'); }

        /// <summary>
        /// Determine if data is an in a valid range for the right-hand-side.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsLegalRHSCharacter(char data) { return (Char.IsLetterOrDigit(data) || data == '_' || data == '-' || data == '+'); }

        /// <summary>
        /// Determine if data is a quote.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns>True if it is, false otherwise.</returns>
        internal static bool IsQuote(char data) { return (data == '"'); }
        
        /// <summary>
        /// Find matching closing brace and provide results in correct positions.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="start">Start position - should be first opening bracket.</param>
        /// <param name="end">End of the string.</param>
        /// <param name="inline">Returns if this container was an inline container.</param>
        /// <returns>Container end position.</returns>
        internal static int FindMatchingDelimiter(File file, char[] data, int start, int end, out bool inline)
        {
            // The count starts at 1, so start must point past the opening brace being matched.
            int bracketcount = 1;
            inline = true;
            bool iscomment = false;
            bool isquoted = false;
            for (int i = start; i <= end; i++)
            {
                // If we encounter an endline first, then we cannot process this as an inline container.
                if (IsEndline(data[i]))
                {
                    // A line break ends a comment or a quoted value and marks the container as not
                    // inline.
                    iscomment = false;
                    isquoted = false;
                    inline = false;
                    continue;
                }

                // If this may be an inline container, we need check about comments.
                if (iscomment)
                    continue;
                // Braces and comment signs inside a quoted value are not counted.
                if (IsQuote(data[i]))
                    isquoted = !isquoted;
                if (isquoted)
                    continue;
                // After a comment sign the rest of the line is skipped, so braces inside comments
                // are not counted.
                if (IsCommentStart(data[i]))
                {
                    iscomment = true;
                    continue;
                }

                if (IsOpeningBrace(data[i])) bracketcount++;
                if (IsClosingBrace(data[i])) bracketcount--;
                if (bracketcount == 0)
                {
                    // The returned index is the closing brace itself.
                    return i;
                }
            }

            // Reaching end without balance reports the error at the start position.
            throw new ParseException(
                file.ToString(),
                "Could not find matching closing brace.",
                data, start);
        }

        /// <summary>
        /// Return Line:Char coordinates as string.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="pos">Position.</param>
        /// <returns></returns>
        internal static string GetCoords(char[] data, int pos)
        {
            int line = 0;
            int lastend = -1;
            // Only positions before pos are scanned; lines count from 1.
            for (int i = 0; i < pos; i++)
            {
                if (IsEndline(data[i]))
                {
                    line++;
                    lastend = i;
                }
            }
            // Ch is the distance from the last line break, counted from 1; for "ab\ncd" at pos 3
            // this gives "Ln 2; Ch 1". The first line counts as if a break stood at index -1, so
            // pos 0 gives "Ln 1; Ch 1".
            return "Ln " + (line + 1) + "; Ch " + (pos - lastend);
        }

        /// <summary>
        /// Return current line as string.
        /// </summary>
        /// <param name="data">Array of chars.</param>
        /// <param name="pos">Position.</param>
        /// <returns>Line as string.</returns>
        internal static string GetCurrentLine(char[] data, int pos)
        {
            int end = pos;
            int start;

            // A position on an endline belongs to the line before it.
            if (IsEndline(data[end]))
            {
                // pos must be a valid index; on a line break the previous line is returned,
                // without its break.
                end--;
                start = end;
                for (; start >= 0 && !IsEndline(data[start]); start--)
                { }
                start++;

                return new String(data, start, end - start + 1);
            }

            // Figure out where the line ends.
            for (; end < data.Length && !IsEndline(data[end]); end++)
            { }
            // End is stepped back from the break or array end to the last character of the line.
            end--;
            
            start = pos;
            for (; start >= 0 && !IsEndline(data[start]); start--)
            { }
            // Start moves from the preceding break or -1 to the first character of the line.
            start++;

            return new String(data, start, end - start + 1);
        }

        /// <summary>
        /// Decide what should line alignment of the container be.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="lines">Decided line alignment.</param>
        /// <param name="entitiesPerLine">Number of entities per line.</param>
        internal static void DecideLineAlignment(char[] data, int start, int end,
            out LineAlignment lines, out int entitiesPerLine)
        {
            int lineCount = 0;
            int entityCount = 0;
            bool outsideQuotes = true;
            bool isContainer = false;
            bool containsAssignment = false;
            // Counting covers start up to but not including end.
            for (int i = start; i < end; i++)
            {
                if (IsEndline(data[i]))
                {
                    lineCount++;
                }
                if (IsWhiteSpace(data[i]))
                {
                    // Whitespace only counts outside quotes, and a run of spaces or tabs counts
                    // once; the scan skips to the run's last character, so a line break after it
                    // is still counted.
                    if (outsideQuotes)
                    {
                        entityCount++;
                        for (; IsWhiteSpace(data[i]); i++)
                        { }
                        i--;
                    }
                }
                if (IsOpeningBrace(data[i]))
                {
                    if (outsideQuotes)
                        isContainer = true;
                }
                if (IsAssignmentOperator(data[i]))
                {
                    if (outsideQuotes)
                        containsAssignment = true;
                }
                if (IsQuote(data[i]))
                {
                    // Each quote toggles the inside-quotes state, so braces, equals signs and
                    // spaces inside a quoted value are ignored.
                    outsideQuotes = !outsideQuotes;
                }
            }
            // If there are no endlines, it is surely single-line formatted.
            if (lineCount == 0)
            {
                lines = LineAlignment.SingleLine;
                entitiesPerLine = -1; // Doesn't matter for single-liners.
                return;
            }
            // If there are no spaces, it is a multi-line formatted.
            entitiesPerLine = entityCount / lineCount;
            // If there is more than one entity per line, we should decide whether we use
            // distributed multiline type or normal multiline type based on whether container
            // contains containers or assignments.
            if (entitiesPerLine > 1 && !isContainer && !containsAssignment)
            {
                lines = LineAlignment.DistributedLine;
                return;
            }

            lines = LineAlignment.MultiLine;
            return;
        }

        /// <summary>
        /// Will return the last character of the supplied text or a 'space' character if the
        /// supplied text is non-existant.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <returns>Last char or character ' '.</returns>
        internal static char GetLastChar(StringBuilder text)
        {
            if (text.Length > 0)
                return text[text.Length - 1];
            else
                return ' ';
        }

        /// <summary>
        /// Will create a depth string for the specific stage.
        /// </summary>
        /// <param name="output">Output stream.</param>
        /// <param name="depth">Stage.</param>
        internal static void CreateDepth(StringBuilder output, int depth)
        {
            for (int i = 0; i < depth; i++)
            {
                // Each depth level adds one tab.
                output.Append("\t");
            }
        }
    }
}
