using Google.Protobuf;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyPersistanceCenter.RPC.Client.Converters;
using TelbeZa.RPC;
using Xunit;

namespace MyPersistanceCenter.RPC.Client.Tests;

public class ConverterMyPersistanceMySystemHelperTests
{
    [Fact]
    public void Une_diffusion_convertie_en_message_et_relue_garde_ses_valeurs()
    {
        var guid = Guid.NewGuid();
        var date = new DateTime(2026, 5, 4, 8, 15, 0, DateTimeKind.Local);
        var execution = new ExecutionDTO(7, 3, date, guid, "u-12", true)
        {
            Files = [new FileDTO(1, 7, "f-1", "ventes.xlsx", "centre/ventes.xlsx", "Ventes", "2")]
        };
        var diffusion = new DistributionDTO("Ventes", "Mensuel", "D-3") { Id = 3, Executions = [execution] };

        var relue = DistributionDTOProto.Parser.ParseFrom(diffusion.ToProto().ToByteArray()).ToDto();

        Assert.Equal((3, "D-3", "Ventes", "Mensuel"), (relue.Id, relue.DistributionId, relue.Name, relue.Description));
        var executionRelue = Assert.Single(relue.Executions);
        Assert.Equal((7, 3, guid, "u-12", true), (executionRelue.Id, executionRelue.DistributionId, executionRelue.ExecutionGuid, executionRelue.CreateurId, executionRelue.IsPublic));
        Assert.Equal(date, executionRelue.DateExecution);
        Assert.Equal("centre/ventes.xlsx", Assert.Single(executionRelue.Files).PathCenter);
    }
}
