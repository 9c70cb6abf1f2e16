/*
 * Builds English sentence pieces for narrative summaries. transitioningSentence puts a linking
 * phrase chosen by getLinkingWords before the caller's phrase, adds a period and capitalizes the
 * first character. addDependantClause returns a clause to append to a sentence, with its connector
 * picked from the signs of two values. Linking phrases are picked at random on every call, so
 * identical input can give different text.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Caldelix;

class nlGenerator
{
    /// <summary>
    /// Clause kinds for addDependantClause; DETAIL is the only one.
    /// </summary>
    public enum dependantClauseTypeEnum
    {
        DETAIL,
    };
    /// <summary>
    /// Kinds of lead-in used by getLinkingWords; NONE gives no lead-in.
    /// </summary>
    public enum transitionEnum
    {
        NONE,
        ANALYSIS,
        ADDITION,
        ADDITION_WITH_SENTIMENT,
        OBSERVATION
    }
    public quantDictionary qDict = new quantDictionary();
    /// <summary>
    /// Example: ADDITION with the phrase "income rose" can give "Furthermore, income rose."
    /// </summary>
    public string transitioningSentence(string thePhrase, transitionEnum transitionType, double? theValue = null)
    {
        string strResult = "";
        string linkingWords = getLinkingWords(transitionType, theValue);
        strResult = capitalizeSentence(linkingWords + " " + thePhrase + ".");
        return strResult;
    }
    /// <summary>
    /// Uppercases only the first character; empty input returns a single space.
    /// </summary>
    public string capitalizeSentence(string thePhrase)
    {
        string strResult = "";
        if (thePhrase.Length < 1)
        {
            return " ";
        }
        strResult = thePhrase.Substring(0, 1).ToUpper() + thePhrase.Substring(1, thePhrase.Length - 1);
        return strResult;
    }
    /// <summary>
    /// Returns text meant to follow a sentence that has no period yet, starting with a comma or a
    /// space. The connector depends on whether the earlier value was negative and whether the
    /// clause value is negative: -2 then 3 gives ", but on a favorable note ", and 4 then -1 gives
    /// ", but sadly ". Zero counts as non-negative for both values, and an empty phrase returns
    /// empty text.
    /// </summary>
    public string addDependantClause(string thePhrase, dependantClauseTypeEnum clauseType, double formerValue, double clauseValue)
    {
        string strResult = "";
        if (thePhrase.Length < 1)
        {
            return "";
        }
        switch (clauseType)
        {
            case dependantClauseTypeEnum.DETAIL:
                switch (Math.Sign(formerValue))
                {
                    case -1:
                            if (Math.Sign(clauseValue) < 0)
                        {
                            strResult = " and sadly " + thePhrase;
                        }
                        else
                        {
                            strResult = ", but on a favorable note " + thePhrase;
                        }
                        break;
                    case 0:
                    case 1:
                        if (Math.Sign(clauseValue) < 0)
                        {
                            strResult = ", but sadly " + thePhrase;
                        }
                        else
                        {
                            strResult = " and nicely " + thePhrase;
                        }
                        break;
                }
                break;
        }
        return strResult;
    }
    /// <summary>
    /// ADDITION_WITH_SENTIMENT with a null or zero value falls back to plain ADDITION; otherwise
    /// the value's sign picks the positive or negative list. A new Random is created on each call
    /// and picks one entry uniformly.
    /// </summary>
    private string getLinkingWords(transitionEnum transitionType, double? theValue)
    {
        double dblPercent = 0;
        transitionEnum localTransition = transitionType;
        if (theValue != null)
        {
            dblPercent = (double)theValue;
        }
        if (transitionType == transitionEnum.ADDITION_WITH_SENTIMENT && dblPercent == 0)
        {
            localTransition = transitionEnum.ADDITION;
        }

        // prepare list
        List<string> aryStrings = new List<string>();
        switch (localTransition)
        {
            case transitionEnum.NONE:
                return "";
            case transitionEnum.ANALYSIS:
                aryStrings.Add("that brought the");
                aryStrings.Add("adding it all up gives");
                aryStrings.Add("totalling up resulted in");
                aryStrings.Add("that resulted in");
                aryStrings.Add("summing it all up");
                aryStrings.Add("the result is");
                break;
            case transitionEnum.ADDITION:
                aryStrings.Add("moreover,");
                aryStrings.Add("analyzing further, it was determined that");
                aryStrings.Add("here's some more details,");
                aryStrings.Add("delving deeper,");
                aryStrings.Add("furthermore,");
                aryStrings.Add("what's more,");
                aryStrings.Add("also");
                break;
            case transitionEnum.ADDITION_WITH_SENTIMENT:
                if (dblPercent > 0)
                {
                    aryStrings.Add("moreover on a positive note,");
                    aryStrings.Add("analyzing further, pleasantly it was determined that");
                    aryStrings.Add("here's some more details, happily");
                    aryStrings.Add("delving deeper, favorably");
                    aryStrings.Add("furthermore, pleasantly");
                    aryStrings.Add("what's more, good news,");
                    aryStrings.Add("also gratifyingly");
                }
                else
                {
                    aryStrings.Add("moreover on a negative note,");
                    aryStrings.Add("analyzing further, unfortunately it was determined that");
                    aryStrings.Add("here's some more details, sadly");
                    aryStrings.Add("delving deeper, sadly");
                    aryStrings.Add("furthermore, unfortunately");
                    aryStrings.Add("what's more, bad news,");
                    aryStrings.Add("also disappointingly");
                }
                break;
            case transitionEnum.OBSERVATION:
                aryStrings.Add("looking at the results,");
                aryStrings.Add("it can be observed that");
                aryStrings.Add("notably,");
                break;
        }
        System.Random randomGenerator = new Random();
        int intTemp = randomGenerator.Next(aryStrings.Count);
        return aryStrings[intTemp];
    }
}
