/// <summary>The jobs-g tests' base: the typed commands open to the shared sling helper.</summary>
public abstract class JobsGTest : PlayerTest
{
	public string Commands(params string[] lines) { return Run(lines); }
}
