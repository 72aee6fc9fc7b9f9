// The game's callers name the pop-up stack FEPopUp; its class is UIPopUp (UIPopUp.cs).
global using FEPopUp = UIPopUp;
