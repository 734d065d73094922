namespace Rendario.TrainingApps.Player 
{
}
