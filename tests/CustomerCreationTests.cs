/*
 * Checks that createCustomerStructure for a new customer creates the customer's OU in the
 * directory and queues the group work in he_task. The work is queued as three distribution-list
 * rows plus one chain: a root update task whose children are the three group creations. The SQL
 * text is read as comma-separated columns and semicolon-separated rows.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class CustomerCreationTests
{
    [Fact]
    public void CreateCustomerStructureMakesTheOuAndQueuesTheGroups()
    {
        var kunde = Soap.NewCustomerWithLimits(ou: false);
        Assert.Equal("true", Soap.Result("CustomerCreationWebService.asmx", "createCustomerStructure", ("autentification", Soap.Auth(kunde))));
        // The directory entry for the OU must carry the customer's description line.
        Assert.Contains($"description: Kunde {kunde}", Soap.LdapSearch($"OU={kunde},OU=belvovex,DC=hosting,DC=example"));

        // the three lists, none of them put into the address book
        var lists = Soap.Sql($"SELECT Message, Data FROM he_task WHERE ObjectTyp = 'Distribution List' AND racf = '{kunde}' ORDER BY TaskID").Split(';');
        // Ordered by TaskID, the first column of each row is the quoted CN, so the three groups
        // must have been queued in the order ADRESSBUCH, ALL, ALLUSERS.
        Assert.Equal(new[] { "ADRESSBUCH", "ALL", "ALLUSERS" }.Select(g => $"CN=\"GRP_{kunde}_{g}\""), lists.Select(l => l.Split(',')[0]));
        // The unquoted CN followed by a comma would be a membership reference, so no list's Data
        // may name the address-book group that way.
        Assert.All(lists, l => Assert.DoesNotContain($"CN=GRP_{kunde}_ADRESSBUCH,", l));

        // one chain: the update of the all-users group, and the three new groups that wait for it
        var first = Soap.Sql($"SELECT TaskID FROM he_task WHERE ParentTaskID IS NULL AND Data LIKE '%UPDATE_GROUP_EXTENDED_DISTRIBUTIONLIST%<Customer>{kunde}</Customer>%'");
        var waiting = Soap.Sql($"SELECT Action, Data FROM he_task WHERE ParentTaskID = {int.Parse(first)} ORDER BY TaskID").Split(';');
        // Each child is reduced to its Action column plus the <Action> element inside its Data, in
        // TaskID order.
        Assert.Equal(new[] { "Create,CREATE_GROUP", "Create,CREATE_GROUP_ALL", "Create,CREATE_GROUP_ALLUSERS" },
            waiting.Select(t => t.Split(',')[0] + "," + Regex.Match(t, "<Action>(\\w+)</Action>").Groups[1].Value));
    }
}
