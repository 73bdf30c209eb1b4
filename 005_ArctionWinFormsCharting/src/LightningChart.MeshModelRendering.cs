/*
 * Draws every visible 3D mesh model of the given rendering order in two passes over the view's
 * model list. The first pass rebuilds draw data for models that are flagged by qqfqg or have none,
 * and counts matching models. Only if at least one matches does the second pass run: lights, view
 * and projection transforms, z-buffer and sampler states are set once, then each model gets its
 * own addressing, culling and world transform before DrawEngineMesh. The world transform, shade
 * mode, culling and material are reset afterwards, so nothing is touched when no model matches.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Shapes;
using Arction.WinForms.Charting.Views.View3D;
namespace Arction.WinForms.Charting{public sealed partial class LightningChart{private void khrrt(MeshModelRenderingOrder renderingOrder){
var meshModels=m_view3D.jlujv();
var visibleCount=0;
foreach(MeshModel model in meshModels){
if(model!=null&&model.m_bVisible&&model.m_meshModelRenderingOrder==renderingOrder){
// Rebuilding requires both ylogk with the view and then bnppk, in that order.
if(model.qqfqg||model.qqfqa==null||model.qqfqa.DrawData==null){
model.ylogk(m_view3D);
model.bnppk();
}
visibleCount++;
}
}
if(visibleCount>0){
var lights=khrqg(m_view3D);
m_rd.SetLighting(lights,m_view3D.m_camera.qqfod);
m_rd.SetTransform(TransformState.View,m_view3D.m_camera.qqfob);
m_rd.SetTransform(TransformState.Projection,m_view3D.m_camera.qqfoe);
    // Set states.
 m_rd.SetRenderState<ZBufferType>(RenderState.ZBufferType,ZBufferType.Enable);
 // Stage 0 uses anisotropic minification and magnification with mipmap filtering off, for every
 // model drawn below.
 m_rd.SetSamplerState(0,SamplerState.BorderColor,0);
m_rd.SetSamplerState(0,SamplerState.MagFilter,TextureFilter.Anisotropic);
m_rd.SetSamplerState(0,SamplerState.MinFilter,TextureFilter.Anisotropic);
m_rd.SetSamplerState(0,SamplerState.MipFilter,TextureFilter.None);
foreach(MeshModel model in meshModels){
if(model!=null&&model.m_bVisible&&model.m_meshModelRenderingOrder==renderingOrder&&model.qqfqa!=null){
// Empty marks a color as not captured, so the write-backs after the draw only run for the parts
// that were read.
ColorRD fillEmissive=ColorRD.Empty;
ColorRD wireframeEmissive=ColorRD.Empty;
ColorRD highlightEmissive=ColorRD.Empty;
ColorRD highlightColor=ColorRD.Empty;
    // Apply texture sampler states.
 m_rd.SetSamplerState(0,SamplerState.AddressU,model.qqfpt);
m_rd.SetSamplerState(0,SamplerState.AddressV,model.qqfpt);
m_rd.SetSamplerState(0,SamplerState.AddressW,model.qqfpt);
    // Apply culling.
 m_rd.SetRenderState<Cull>(RenderState.CullMode,model.m_cull);
    // Transform.
 m_rd.SetTransform(TransformState.World,model.qqfqf);
    // Render fill.
 if(model.m_bRenderFill&&model.qqfqa!=null){
// The fill emissive color is captured before the draw and written back after it.
fillEmissive=model.qqfqa.Material.material.m_emissiveColor;
}
    // Render wireframe.
 if(model.m_bRenderWireframe){
// bnppo runs before qqfqb is read, and qqfqb can still be null afterwards.
model.bnppo();
if(model.qqfqb!=null){
wireframeEmissive=model.qqfqb.Material.material.m_emissiveColor;
}
}
    // Dynamic highlighting
 if(model.IsHighlighted()){
if(model.m_mouseHighlight==Highlight.Blink){
// Each blink-highlighted model increments dsuyx and takes dsuyf as its highlight color.
dsuyx++;
highlightColor=dsuyf;
}else{
highlightColor=ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
}
if(model.qqfqa!=null){
// The highlight emissive color is a 25 gradient step from the fill emissive toward the highlight
// color.
highlightEmissive=model.qqfqa.Material.material.m_emissiveColor.CalculateGradient(highlightColor,25);
}
}
if(model.qqfqa!=null){
m_rd.DrawEngineMesh(model.qqfqa,model.qqfqb,model.m_bRenderFill,model.m_bRenderWireframe,model.m_cull,ExtensionsClass.xcxgr(model.m_shadeMode),highlightEmissive);
if(!fillEmissive.IsEmpty){
model.qqfqa.Material.material.m_emissiveColor=fillEmissive;
}
}
if(!wireframeEmissive.IsEmpty&&model.qqfqb!=null){
model.qqfqb.Material.material.m_emissiveColor=wireframeEmissive;
}
}
}
    // Reset stuff.
 m_rd.SetTransform(TransformState.World,m_mtxIdentity);
m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(RenderState.ShadeMode,ExtensionsClass.xcxgr(ShadeMode.Gouraud));
m_rd.SetRenderState<Arction.RenderingDefinitions.Cull>(RenderState.CullMode,Arction.RenderingDefinitions.Cull.None);
m_rd.SetMaterial(m_view3D.qqfsh);
}
}
}
}
