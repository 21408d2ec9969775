namespace Pritatro.NexTestEquipment.QualcommQIA
{
	/// <summary>
	/// Class for documenting a namespace using standard Visual Studio syntax.
	/// </summary>
	/// <remarks>
	/// <em>This is a dummy class used only for namespace documentation.</em>
	/// <para>Namespace: Pritatro.NexTestEquipment.QualcommQIA</para>
	/// <para>On this page you will find classes &amp; interfaces specific
	/// to the Pritatro.NexTestEquipment.QualcommQIA namespace.</para> 
	/// <para><see cref="Pritatro.NexTestEquipment.QualcommQIA.QPSTAutomation" />: Definition of the class to handle selecting and
	/// connecting to a port available on the MSM.</para> 
	/// <para><see cref="Pritatro.NexTestEquipment.QualcommQIA.ComPortData" />: Definition of the class that holds the
	/// data describing a port available on the MSM for communication.</para> 
	/// </remarks>
	class NamespaceDoc
	{
	}
}
