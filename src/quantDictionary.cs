/*
 * Maps a number to a descriptive phrase and picks random synonyms for report wording. getTerm
 * turns a fraction into a percentage and passes it to getConceptTerm. For most concepts that walks
 * a threshold table; for the profit/loss and sentiment concepts it returns a random word from
 * getSynonym based on the sign. An empty result is logged through global.logError.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Caldelix;

class quantDictionary
{
    public enum synonymEnum
    {
        LOSSES,
        INVESTMENTS,
        PROFITS,
        OUTCOME_GOOD,
        OUTCOME_BAD,
        TRADES
    };
    public enum conceptEnum
    {
        COMPARISON,
        INCOME_CHANGE,
        PORTFOLIO_PCT,
        PROFITS_LOSSES,
        QUANTITY,
        SENTIMENT
    };
    public string getTerm(conceptEnum concept, double percent)
    {
        string strResult = "";
        // The input is a fraction: 0.025 becomes 2.5 before the lookup.
        double dblPercent = percent * 100;

        strResult = getConceptTerm(concept, dblPercent);
        if (strResult == "")
        {
            global.logError("quantDictionary-getTerm:no term could be found for the concept\\value " + concept + "\\" + dblPercent + ")", true);
            return strResult;
        }
        return strResult;
    }
    private string getConceptTerm(conceptEnum concept, double theValue)
    {
        string strResult = "";
        // Each entry pairs a lower bound in percent with the term used from that bound up to the
        // next one.
        List<(double dblThreshold, string strTerm)> aryConcepts = new List<(double dblThreshold, string strTerm)>();

        switch (concept)
        {
            case conceptEnum.COMPARISON:
                aryConcepts.Add((-5, "was significantly beaten by"));
                aryConcepts.Add((-2, "was beaten by"));
                aryConcepts.Add((-0.5, "was worse than"));
                aryConcepts.Add((-0.1, "was slightly worse than"));
                aryConcepts.Add((0.0, "was equal to"));
                aryConcepts.Add((0.1, "was slightly better than"));
                aryConcepts.Add((0.5, "was better than"));
                aryConcepts.Add((2, "surpassed"));
                aryConcepts.Add((5, "significantly out performed"));
                break;
            case conceptEnum.INCOME_CHANGE:
                aryConcepts.Add((-10.0, "collapsed"));
                aryConcepts.Add((-5.0, "dropped"));
                aryConcepts.Add((-3.0, "fell"));
                aryConcepts.Add((-2.0, "reduced"));
                aryConcepts.Add((-1.0, "decreased"));
                aryConcepts.Add((-0.1, "fell slightly"));
                aryConcepts.Add((0.0, "was unchanged"));
                aryConcepts.Add((0.1, "rose slightly"));
                aryConcepts.Add((1.0, "increased"));
                aryConcepts.Add((2.0, "grew"));
                aryConcepts.Add((3.0, "was up"));
                aryConcepts.Add((5.0, "increased"));
                aryConcepts.Add((10.0, "spiked"));
                break;
            case conceptEnum.QUANTITY:
                aryConcepts.Add((0, "no"));
                aryConcepts.Add((0.5, "just a little"));
                aryConcepts.Add((5, "a bit of"));
                aryConcepts.Add((10, "some"));
                aryConcepts.Add((25, "quite a bit"));
                aryConcepts.Add((50, "a lot"));
                aryConcepts.Add((75, "a large amount of"));
                break;
            case conceptEnum.PORTFOLIO_PCT:
                aryConcepts.Add((0, "limited to a few"));
                aryConcepts.Add((10, "concentrated mostly from several"));
                aryConcepts.Add((20, "broad-based across many"));
                aryConcepts.Add((25, "broad-based with more than one quarter"));
                aryConcepts.Add((40, "across much of your portfolio with about half"));
                aryConcepts.Add((50, "across much of your portfolio with more than half"));
                aryConcepts.Add((75, "across your whole portfolio with more than three quarters"));
                break;
            // Uses the sign only: zero and above gives a profit word, below zero a loss word.
            case conceptEnum.PROFITS_LOSSES:
                if (theValue >= 0)
                {
                    return getSynonym(synonymEnum.PROFITS);
                }
                else
                {
                    return getSynonym(synonymEnum.LOSSES);
                }
            case conceptEnum.SENTIMENT:
                // Exactly zero gives "overall"; otherwise positive or negative sentiment words are
                // used.
                if (theValue == 0)
                {
                    return "overall";
                }
                else if (theValue > 0)
                {
                    return getSynonym(synonymEnum.OUTCOME_GOOD);
                }
                else
                {
                    return getSynonym(synonymEnum.OUTCOME_BAD);
                }
        }
        // This is the default when the value is below every threshold. It is the first entry,
        // which is the lowest because the tables are listed in ascending order. Example:
        // INCOME_CHANGE at -20 stays "collapsed".
        strResult = aryConcepts[0].strTerm;

        int intCount = 0;
        // Orders the entries by ascending threshold.
        aryConcepts.Sort((x, y) =>
        {
            if (x.dblThreshold > y.dblThreshold)
            {
                return 1;
            }
            return -1;
        });
        // Walks upward while the value reaches each threshold, keeping the last term reached.
        // Example: INCOME_CHANGE at 2.5 passes 2.0 "grew" and stops at 3.0, giving "grew";
        // QUANTITY at 0 gives "no".
        while (intCount < aryConcepts.Count)
        {
            if (theValue >= aryConcepts[intCount].dblThreshold)
            {
                strResult = aryConcepts[intCount].strTerm;
                intCount++;
            }
            else
            {
                break;
            }
        }
        return strResult;
    }
    /// <summary>
    /// Returns one word chosen uniformly from the list for the synonym, using a new Random on each
    /// call. "losses" appears twice in the LOSSES list, so it comes up two times in five on
    /// average.
    /// </summary>
    public string getSynonym(synonymEnum synonym)
    {
        List<string> aryStrings = new List<string>();
        switch (synonym)
        {
            case synonymEnum.INVESTMENTS:
                aryStrings.Add("securities");
                aryStrings.Add("positions");
                aryStrings.Add("investments");
                aryStrings.Add("holdings");
                aryStrings.Add("assets");
                break;
            case synonymEnum.TRADES:
                aryStrings.Add("trades");
                aryStrings.Add("transactions");
                aryStrings.Add("actions");
                break;
            case synonymEnum.PROFITS:
                aryStrings.Add("profits");
                aryStrings.Add("gains");
                aryStrings.Add("earnings");
                break;
            case synonymEnum.LOSSES:
                aryStrings.Add("losses");
                aryStrings.Add("losses");
                aryStrings.Add("decreases");
                aryStrings.Add("declines");
                aryStrings.Add("red ink");
                break;
            case synonymEnum.OUTCOME_GOOD:
                aryStrings.Add("congratulations,");
                aryStrings.Add("good news,");
                aryStrings.Add("on a positive note,");
                aryStrings.Add("hats off,");
                break;
            case synonymEnum.OUTCOME_BAD:
                aryStrings.Add("sorry to report");
                aryStrings.Add("unfortunately");
                aryStrings.Add("sadly");
                aryStrings.Add("some bad news,");
                break;
        }
        System.Random randomGenerator = new Random();
        int intTemp = randomGenerator.Next(aryStrings.Count);
        return aryStrings[intTemp];
    }
}
