/*
 * Describes one console command: a keyword with aliases, a callback delegate that receives the raw
 * argument strings, and text fields that GetHelp formats into a help entry. Matches decides
 * whether typed input names this command, and ExecuteCommand forwards the arguments to the
 * callback if one is assigned.
 */
using System;
using System.Collections.Generic;

public class ConsoleCommand
{
    public ExecuteMethod Execute;

    public string Keyword = string.Empty;

    private List<string> Aliases = new List<string>();

    public string Description = string.Empty;

    public string Examples = string.Empty;

    private List<string> Parameters = new List<string>();

    public ConsoleCommand(string keyword, params string[] aliases)
    {
        Keyword = keyword;
        foreach (string alias in aliases)
        {
            Aliases.Add(alias);
        }
    }

    /// <summary>
    /// Duplicate parameter names are skipped, so repeated calls with overlapping lists keep one
    /// entry for each name.
    /// </summary>
    public void AddParameters(params string[] parameters)
    {
        foreach (string parameter in parameters)
        {
            if (!Parameters.Contains(parameter))
            {
                Parameters.Add(parameter);
            }
        }
    }

    public void ExecuteCommand(params string[] input)
    {
        // With no callback assigned, the command does nothing.
        if (Execute != null)
        {
            Execute(input);
        }
    }

    public string GetHelp()
    {
        string help = string.Empty;
        string aliasList = string.Empty;
        string parameterList = string.Empty;
        // Bracketed hex codes colour the keyword and [-] ends the colour; each section after the
        // title ends with two line breaks, which leaves a blank line.
        help = help + string.Format("[FFD800]{0}[-]{1}", Keyword, Environment.NewLine);
        if (Description.Length > 0)
        {
            help = help + string.Format("{0}{1}{1}", Description, Environment.NewLine);
        }
        else
        {
            help = help + string.Format("{0}:{1}{1}", "(Command description not found)", Environment.NewLine);
        }
        foreach (string alias in Aliases)
        {
            // Joins the names with ", " and no leading separator, so aliases a and b give "a, b".
            aliasList = (((aliasList.Length != 0) ? (aliasList + ", ") : aliasList) + alias);
        }
        if (aliasList.Length > 0)
        {
            help = help + string.Format("Aliases: {0}{1}{1}", aliasList, Environment.NewLine);
        }
        foreach (string parameter in Parameters)
        {
            parameterList = (((parameterList.Length != 0) ? (parameterList + ", ") : parameterList) + parameter);
        }
        if (parameterList.Length > 0)
        {
            help = help + string.Format("Parameters: {0}{1}{1}", parameterList, Environment.NewLine);
        }
        if (Examples.Length > 0)
        {
            help = help + string.Format("[FF0000]Examples[-]{1}{0}{1}", Examples, Environment.NewLine);
        }
        return help;
    }

    public bool Matches(string input)
    {
        // Both sides are lowercased, so "HELP" matches the keyword "help" or an alias spelled
        // "Help".
        if (Keyword.ToLower() == input.ToLower())
        {
            return true;
        }
        foreach (string alias in Aliases)
        {
            if (alias.ToLower().Equals(input.ToLower()))
            {
                return true;
            }
        }
        return false;
    }

    public delegate void ExecuteMethod(params string[] input);
}
